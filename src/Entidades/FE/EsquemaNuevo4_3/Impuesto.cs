namespace Entidades.FE.EsquemaNuevo4_3
{
    public class Impuesto
    {
        /// <summary>
        /// A double, unlike the decimal amounts elsewhere, so expect binary rounding.
        /// </summary>
        public double Tarifa { get; set; }
    }
}
