using System.Collections.Generic;
using FacturaElectronicaV_4_4;

namespace Comun
{
    /// <summary>
    /// Grupo de impuestos por código y tarifa, para sumarizar el TotalDesgloseImpuesto del resumen
    /// </summary>
    public class TotalDesgloseImpuestoNC
    {
        public CodigoImpuestoTypeNC Codigo { get; set; }

        public CodigoTarifaIVATypeNC CodigoTarifaIVA { get; set; }

        public List<NotaCreditoElectronicaResumenFacturaTotalDesgloseImpuesto> lista { get; set; }
    }
}
