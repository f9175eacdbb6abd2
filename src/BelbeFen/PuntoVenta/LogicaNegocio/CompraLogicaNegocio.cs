/*
 * Fetches purchases and a date-ranged report through the data layer, and fills in the computed
 * amounts of each purchase line. The amount step writes defaults and results back into the lines
 * and may load each line's Item through ItemLogicaNegocio, so it has to run before anything reads
 * those totals or items.
 */
using System;
using System.Collections.Generic;
using BelbeFen.PuntoVenta.AccesoDatos;
using BelbeFen.PuntoVenta.Entidades;

namespace BelbeFen.PuntoVenta.LogicaNegocio
{
    public class CompraLogicaNegocio
    {
        public Compra Obtener(Compra compra)
        {
            return new CompraAccesoDatos().Obtener(compra);
        }

        public List<Compra> ReporteComprasEnviadasHacienda(DateTime fechaInicio, DateTime fechaFinal, string identificacionProveedor)
        {
            return new CompraAccesoDatos().ReporteComprasEnviadasHacienda(fechaInicio, fechaFinal, identificacionProveedor);
        }

        /// <summary>
        /// Calcula los montos de cada línea (descuento, subtotal, impuesto, total) y le carga su Item
        /// </summary>
        public void CarcularMontosCompraEnviarHacienda(Compra compra)
        {
            ItemLogicaNegocio itemLogicaNegocio = new ItemLogicaNegocio();
            foreach (CompraItem compraItem in compra.ListadoCompraItem)
            {
                compraItem.Cantidad = compraItem.Cantidad ?? 0;
                compraItem.CostoSinImpuesto = compraItem.CostoSinImpuesto ?? 0;
                compraItem.ImpuestoPorcentaje = compraItem.ImpuestoPorcentaje ?? 0;
                compraItem.ExoneracionPorcentaje = compraItem.ExoneracionPorcentaje ?? 0;
                // A nonzero percentage overrides any stored amount. If SubTotalSinDescuento gives
                // 2000, a 10% discount becomes 200. With no percentage, the stored amount is kept,
                // or 0 when that is null.
                compraItem.DescuentoMonto = (compraItem.DescuentoPorcentaje ?? 0) == 0 ? (compraItem.DescuentoMonto ?? 0)
                    : Math.Round(compraItem.SubTotalSinDescuento() * compraItem.DescuentoPorcentaje.Value / 100, 5);
                // The fields were defaulted above, so the .Value reads cannot fail. Each step
                // rounds to 5 decimals, so 2000 − 200 gives 1800, and 13% tax then gives 234 for a
                // total of 2034.
                compraItem.SubTotal = Math.Round(compraItem.SubTotalSinDescuento() - compraItem.DescuentoMonto.Value, 5);
                compraItem.ImpuestoMonto = Math.Round(compraItem.SubTotal.Value * compraItem.ImpuestoPorcentaje.Value / 100, 5);
                compraItem.Total = compraItem.SubTotal + compraItem.ImpuestoMonto;
                // The Item is looked up only when the line has an IdItem but no loaded Item id. If
                // none ends up loaded, the line gets an empty Item so later reads of
                // compraItem.Item do not hit null.
                if (compraItem.Item?.IdItem == null && compraItem.IdItem != null)
                    compraItem.Item = itemLogicaNegocio.Obtener(new Item { IdItem = compraItem.IdItem });
                compraItem.Item = compraItem.Item ?? new Item();
            }
        }
    }
}
