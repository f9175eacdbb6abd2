using System.Collections.Generic;
using FacturaElectronicaV_4_4;

namespace Comun
{
    /// <summary>
    /// Grupo de impuestos por código y tarifa, para sumarizar el TotalDesgloseImpuesto del resumen
    /// </summary>
    public class TotalDesgloseImpuestoND
    {
        public CodigoImpuestoTypeND Codigo { get; set; }

        public CodigoTarifaIVATypeND CodigoTarifaIVA { get; set; }

        public List<NotaDebitoElectronicaResumenFacturaTotalDesgloseImpuesto> lista { get; set; }
    }
}
