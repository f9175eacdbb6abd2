namespace FacturaElectronicaV_4_2
{
    public class FacturaElectronicaNormativa
    {
        public string NumeroResolucion { get; set; }
        /// <summary>
        /// FechaResolucion is a string, so its format is whatever the caller supplies.
        /// </summary>
        public string FechaResolucion { get; set; }
    }
}
