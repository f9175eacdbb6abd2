using System.Collections.Generic;
using FacturaElectronicaV_4_4;

namespace Comun
{
    /// <summary>
    /// Grupo de impuestos por código y tarifa, para sumarizar el TotalDesgloseImpuesto del resumen
    /// </summary>
    public class TotalDesgloseImpuestoFEC
    {
        public CodigoImpuestoTypeFEC Codigo { get; set; }

        public CodigoTarifaIVATypeFEC CodigoTarifaIVA { get; set; }

        public List<FacturaElectronicaCompraResumenFacturaTotalDesgloseImpuesto> lista { get; set; }
    }
}
