/*
 * Holds an exemption record: identification, nullable percentage and expiry date, and a document
 * type.
 */
using System;

namespace Entidades
{
    public class RootExoneracion
    {
        public string identificacion { get; set; }
        public decimal? porcentajeExoneracion { get; set; }
        public DateTime? fechaVencimiento { get; set; }
        public TipoDocumentoExoneracion tipoDocumento { get; set; }
    }
}
