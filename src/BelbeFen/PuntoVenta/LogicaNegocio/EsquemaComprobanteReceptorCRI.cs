namespace BelbeFen.PuntoVenta.LogicaNegocio
{
    /// <summary>
    /// Cuerpo JSON que recibe el servicio de recepción de Hacienda (los nombres son las llaves del JSON).
    /// </summary>
    public class EsquemaComprobanteReceptorCRI
    {
        public string clave { get; set; }
        public string fecha { get; set; }
        public EmisorType emisor { get; set; }
        public ReceptorType receptor { get; set; }
        public string consecutivoReceptor { get; set; }
        public string comprobanteXml { get; set; }

        public class EmisorType
        {
            public string tipoIdentificacion { get; set; }
            public string numeroIdentificacion { get; set; }
        }

        public class ReceptorType
        {
            public string tipoIdentificacion { get; set; }
            public string numeroIdentificacion { get; set; }
        }
    }
}
