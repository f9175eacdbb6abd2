using System.Collections.Generic;
using FacturaElectronicaV_4_4;

namespace Comun
{
    /// <summary>
    /// Grupo de impuestos por código y tarifa, para sumarizar el TotalDesgloseImpuesto del resumen
    /// </summary>
    public class TotalDesgloseImpuesto
    {
        public CodigoImpuestoType Codigo { get; set; }

        public CodigoTarifaIVAType CodigoTarifaIVA { get; set; }

        public List<TiqueteElectronicoResumenFacturaTotalDesgloseImpuesto> lista { get; set; }
    }
}
