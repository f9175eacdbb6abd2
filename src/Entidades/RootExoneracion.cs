using System;

namespace Entidades
{
    public class RootExoneracion
    {
        public string numeroDocumento { get; set; }
        public string identificacion { get; set; }
        public decimal? porcentajeExoneracion { get; set; }
        public long? autorizacion { get; set; }
        public DateTime? fechaEmision { get; set; }
        public DateTime? fechaVencimiento { get; set; }
        public TipoDocumentoExoneracion tipoDocumento { get; set; }
        public string nombreInstitucion { get; set; }
    }
}
