/*
 * Builds one report list of supplier documents for a date range by joining two sources:
 * confirmations of received electronic documents, and purchases returned by
 * CompraLogicaNegocio.ReporteComprasEnviadasHacienda. Confirmations are turned into
 * ComprobanteElectronico rows with signed amounts that are converted to local currency. Purchases
 * are copied as they come. Each call makes its own data-access and logic objects, so calls share
 * no state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelbeFen.PuntoVenta.AccesoDatos;
using BelbeFen.PuntoVenta.Entidades;

namespace BelbeFen.PuntoVenta.LogicaNegocio
{
    public partial class ComprobanteElectronicoLogicaNegocio
    {

        /// <summary>
        /// Returns the confirmation rows first, in the order the confirmation report yields them,
        /// and the purchase rows after them. Rows are not sorted, and a key found in both sources
        /// gives two rows.
        /// </summary>
        public List<ComprobanteElectronico> ReporteComprobanteAceptadosDiferentesReceptor(DateTime fechaInicio, DateTime fechaFinal, string estadoHacienda, string identificacionProveedor)
        {
            // The result list stays empty only if both source reports return nothing, and the
            // method then returns an empty list rather than null.
            List<ComprobanteElectronico> ListaFacturas = new List<ComprobanteElectronico>();
            ComprobanteElectronicoAccesoDatos comprobanteElectronicoAccesoDatos = new ComprobanteElectronicoAccesoDatos();
            ConfirmacionComprobanteElectronicoLogicaNegocio confirmacionComprobanteElectronicoLogicaNegocio = new ConfirmacionComprobanteElectronicoLogicaNegocio();
            List<ComprobanteElectronico> ListaFacturasTemp = comprobanteElectronicoAccesoDatos.ReporteComprobanteAceptados(fechaInicio, fechaFinal, estadoHacienda).GroupBy(x => x.Clave).Select(y => y.First()).ToList();

            foreach (ConfirmacionComprobanteElectronico confirmacionComprobanteElectronico in confirmacionComprobanteElectronicoLogicaNegocio.ReporteConfirmacionComprobanteElectronico(fechaInicio, fechaFinal, identificacionProveedor))
            {
                // These two multipliers are applied to every amount, so one row can both flip the
                // sign and convert the currency.
                int PrefijoDocumento = 1;
                decimal PrefijoMoneda = 1;

                // Type "03" sets the factor to -1, so these documents subtract from report totals.
                // For example, a TotalComprobante of 100 becomes -100.
                if (confirmacionComprobanteElectronico.TipoComprobante == "03")
                {
                    PrefijoDocumento = -1;
                }

                // Only USD is converted, and every other currency keeps factor 1. A null or zero
                // TipoCambio also leaves factor 1, so that amount stays in dollars. Example: type
                // "03", USD, TipoCambio 600 and TotalComprobante 10 give 10 × -1 × 600 = -6000.
                if (confirmacionComprobanteElectronico.CodigoMoneda == "USD")
                {
                    PrefijoMoneda = confirmacionComprobanteElectronico.TipoCambio == null || confirmacionComprobanteElectronico.TipoCambio == 0 ? 1 : confirmacionComprobanteElectronico.TipoCambio.Value;
                }
                // A null total is treated as 0 before scaling, so the header totals are never null
                // here. A null per-rate tax also becomes 0. IdComprobanteElectronico is taken from
                // the confirmation.
                ComprobanteElectronico comprobanteElectronico = new ComprobanteElectronico
                {
                    IdComprobanteElectronico = confirmacionComprobanteElectronico.IdComprobanteElectronico,
                    IdentificacionProveedor = confirmacionComprobanteElectronico.IdentificacionProveedor,
                    NombreProveedor = confirmacionComprobanteElectronico.NombreProveedor,
                    TotalExcenta = (confirmacionComprobanteElectronico.TotalExento == null ? 0 : confirmacionComprobanteElectronico.TotalExento) * PrefijoDocumento * PrefijoMoneda,
                    TotalGravada = (confirmacionComprobanteElectronico.TotalGravado == null ? 0 : confirmacionComprobanteElectronico.TotalGravado) * PrefijoDocumento * PrefijoMoneda,
                    TotalImpuesto = (confirmacionComprobanteElectronico.TotalImpuesto == null ? 0 : confirmacionComprobanteElectronico.TotalImpuesto) * PrefijoDocumento * PrefijoMoneda,
                    TotalComprobante = (confirmacionComprobanteElectronico.TotalComprobante == null ? 0 : confirmacionComprobanteElectronico.TotalComprobante) * PrefijoDocumento * PrefijoMoneda,
                    CodigoMoneda = confirmacionComprobanteElectronico.CodigoMoneda,
                    TotalDescuento = (confirmacionComprobanteElectronico.TotalDescuentos == null ? 0 : confirmacionComprobanteElectronico.TotalDescuentos) * PrefijoDocumento * PrefijoMoneda,
                    Clave = confirmacionComprobanteElectronico.Clave,
                    NumeroConsecutivo = confirmacionComprobanteElectronico.NumeroConsecutivo,
                    Fecha = confirmacionComprobanteElectronico.FechaEmision,
                    ConfirmaFechaEmisionDoc = confirmacionComprobanteElectronico.FechaDeRegistro,
                    TotalImpuesto1 = (confirmacionComprobanteElectronico.TotalImpuesto1 == null ? 0 : confirmacionComprobanteElectronico.TotalImpuesto1 * PrefijoDocumento * PrefijoMoneda),
                    TotalImpuesto2 = (confirmacionComprobanteElectronico.TotalImpuesto2 == null ? 0 : confirmacionComprobanteElectronico.TotalImpuesto2 * PrefijoDocumento * PrefijoMoneda),
                    TotalImpuesto4 = (confirmacionComprobanteElectronico.TotalImpuesto4 == null ? 0 : confirmacionComprobanteElectronico.TotalImpuesto4 * PrefijoDocumento * PrefijoMoneda),
                    TotalImpuesto13 = (confirmacionComprobanteElectronico.TotalImpuesto13 == null ? 0 : confirmacionComprobanteElectronico.TotalImpuesto13 * PrefijoDocumento * PrefijoMoneda),
                    TipoConfirmacionComprobanteElectronico = confirmacionComprobanteElectronico.TipoConfirmacionComprobanteElectronico
                };

                // When neither exempt nor taxed amounts are recorded, the whole scaled total is
                // reported as exempt, so the row still adds up in the report's columns.
                if (comprobanteElectronico.TotalExcenta == 0 && comprobanteElectronico.TotalGravada == 0)
                {
                    comprobanteElectronico.TotalExcenta = comprobanteElectronico.TotalComprobante;
                }

                // A zero header tax zeroes the per-rate breakdown, even if the source had values
                // in it, so the breakdown cannot be larger than the total tax.
                if (comprobanteElectronico.TotalImpuesto == null || comprobanteElectronico.TotalImpuesto == 0)
                {
                    comprobanteElectronico.TotalImpuesto1 = 0;
                    comprobanteElectronico.TotalImpuesto2 = 0;
                    comprobanteElectronico.TotalImpuesto4 = 0;
                    comprobanteElectronico.TotalImpuesto13 = 0;
                }

                ListaFacturas.Add(comprobanteElectronico);
            }

            CompraLogicaNegocio compraLogicaNegocio = new CompraLogicaNegocio();

            // Purchase amounts are copied with no sign change and no currency conversion, and
            // IdComprobanteElectronico is left at its default. Each purchase must carry a
            // Proveedor, because its Identificacion and Nombre are read directly. FechaRegistro
            // fills both date fields.
            foreach (Compra compra in compraLogicaNegocio.ReporteComprasEnviadasHacienda(fechaInicio, fechaFinal, identificacionProveedor))
            {
                ListaFacturas.Add(new ComprobanteElectronico
                {
                    IdentificacionProveedor = compra.Proveedor.Identificacion,
                    NombreProveedor = compra.Proveedor.Nombre,
                    TotalExcenta = compra.TotalExento,
                    TotalGravada = compra.TotalGravada,
                    TotalImpuesto = compra.Impuestos,
                    TotalComprobante = compra.Total,
                    CodigoMoneda = compra.Moneda,
                    TotalDescuento = compra.Descuento,
                    Clave = compra.Clave,
                    NumeroConsecutivo = compra.NumeroComprobanteElectronico,
                    Fecha = compra.FechaRegistro,
                    ConfirmaFechaEmisionDoc = compra.FechaRegistro,
                    TotalImpuesto1 = compra.TotalImpuesto1,
                    TotalImpuesto2 = compra.TotalImpuesto2,
                    TotalImpuesto4 = compra.TotalImpuesto4,
                    TotalImpuesto13 = compra.TotalImpuesto13,
                    TipoConfirmacionComprobanteElectronico = compra.TipoConfirmacionComprobanteElectronico
                });
            }
            // The caller gets confirmations and purchases merged in one list, and each row tells
            // its values only through its own fields.
            return ListaFacturas;
        }
    }
}
