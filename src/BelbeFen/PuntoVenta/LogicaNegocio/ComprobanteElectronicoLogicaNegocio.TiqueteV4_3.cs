/*
 * Builds a version 4.3 electronic ticket object from a stored sale. It loads the invoice, its
 * items, the issuer, the payment records and the customer through the business-logic classes. It
 * then fills in the issuer block, sale condition and payment codes, the summary totals, and
 * optional receiver and reference blocks. Many enum values come from Enum.Parse on "Item" plus a
 * stored two-digit code, so each stored code must match a generated enum member or parsing throws.
 * Totals are split by item type: "03" counts as services, and "01" or empty counts as goods. Each
 * total's Specified flag is set only when the total is nonzero, which leaves zero totals out of
 * the output.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FacturaElectronicaV_4_3;
using BelbeFen.PuntoVenta.Entidades;

namespace BelbeFen.PuntoVenta.LogicaNegocio
{
    public partial class ComprobanteElectronicoLogicaNegocio
    {
        /// <summary>
        /// Takes the electronic receipt record, whose IdEmitio identifies the invoice, and a flag
        /// saying whether the customer's identification exists. When cedulaExiste is false, no
        /// Receptor block is written at all.
        /// </summary>
        private FacturaElectronicaV_4_3.TiqueteElectronico HaciendaCRI_CrearXML_TiqueteElectronicoV4_3(global::BelbeFen.PuntoVenta.Entidades.ComprobanteElectronico comprobanteElectronico, bool cedulaExiste)
        {

            FacturaLogicaNegocio blFactura = new FacturaLogicaNegocio();
            // The invoice is looked up by IdEmitio converted to an int. Its detail lines are then
            // reloaded separately just below.
            Factura factura = blFactura.ObtenerFacturaConDetalle(new Factura() { IdFactura = Convert.ToInt32(comprobanteElectronico.IdEmitio) });

            FacturaItemLogicaNegocio blItem = new FacturaItemLogicaNegocio();
            List<FacturaItem> listadoFacturaItem = new List<FacturaItem>();
            // Items are loaded with detail so x.Item, with its article type and health-service
            // flag, is available to the total filters and the returned-VAT check. The list
            // replaces whatever ListadoFacturaItem held.
            listadoFacturaItem = blItem.ConsultarConDetalle(new FacturaItem() { IdFactura = factura.IdFactura });
            factura.ListadoFacturaItem = listadoFacturaItem;

            EmisorFacturaElectronicaLogicaNegocio blEmisor = new EmisorFacturaElectronicaLogicaNegocio();
            // A receipt record with no issuer id falls back to issuer 1.
            EmisorFacturaElectronica emisor = blEmisor.Obtener(new EmisorFacturaElectronica() { IdEmisorFacturaElectronica = comprobanteElectronico.IdEmisorCE == null ? 1 : comprobanteElectronico.IdEmisorCE });
            // medios stays empty unless the sale condition is "01". The returned-VAT check near
            // the end reads it, so a sale with any other condition never gets TotalIVADevuelto.
            List<FacturaMedioPago> medios = new List<FacturaMedioPago>();

            FacturaElectronicaV_4_3.TiqueteElectronico tiqueteElectronico = new FacturaElectronicaV_4_3.TiqueteElectronico();
            tiqueteElectronico.Clave = comprobanteElectronico.Clave;
            tiqueteElectronico.NumeroConsecutivo = comprobanteElectronico.NumeroConsecutivo;
            tiqueteElectronico.FechaEmision = comprobanteElectronico.Fecha.Value;
            tiqueteElectronico.Emisor = new EmisorTypeT();
            tiqueteElectronico.Emisor.Nombre = emisor.NombreComercial;
            tiqueteElectronico.Emisor.Identificacion = new IdentificacionTypeT();
            tiqueteElectronico.Emisor.Identificacion.Numero = emisor.Identificacion;
            // The issuer's stored identification type is prefixed with "Item" to match the enum
            // member names, so "01" becomes Item01.
            tiqueteElectronico.Emisor.Identificacion.Tipo = (IdentificacionTypeTipoT)Enum.Parse(typeof(IdentificacionTypeTipo), "Item" + emisor.TipoIdentificacion);
            tiqueteElectronico.Emisor.NombreComercial = emisor.NombreComercial;
            tiqueteElectronico.Emisor.Ubicacion = new UbicacionTypeT();
            tiqueteElectronico.Emisor.Ubicacion.Provincia = emisor.IdProvincia.ToString();
            // Canton and district are zero-padded to two digits, so 3 becomes "03". Both must be
            // non-null because .Value is read.
            tiqueteElectronico.Emisor.Ubicacion.Canton = emisor.IdCanton.Value.ToString("00");
            tiqueteElectronico.Emisor.Ubicacion.Distrito = emisor.IdDistrito.Value.ToString("00");
            // Barrio is always written as "01", whatever the issuer record holds.
            tiqueteElectronico.Emisor.Ubicacion.Barrio = "01";
            tiqueteElectronico.Emisor.Ubicacion.OtrasSenas = emisor.OtrasSennas;
            tiqueteElectronico.Emisor.Telefono = new TelefonoTypeT();
            // The country calling code is fixed and is not taken from the issuer record.
            tiqueteElectronico.Emisor.Telefono.CodigoPais = "506";
            tiqueteElectronico.Emisor.Telefono.NumTelefono = emisor.Telefono.ToString() ?? "";
            tiqueteElectronico.Emisor.CorreoElectronico = emisor.CorreoElectronico;
            // The issuer's activity code is the default. A non-empty invoice-level code replaces
            // it after going through LlenarCodigoActividad.
            tiqueteElectronico.CodigoActividad = emisor.CodigoActividad;
            if (!string.IsNullOrEmpty(factura.CodigoActividad))
            {
                tiqueteElectronico.CodigoActividad = LlenarCodigoActividad(factura.CodigoActividad);
            }
            // ModoPago doubles as the sale condition code. "01" gives a credit term of "0" and any
            // other code gives "30".
            tiqueteElectronico.CondicionVenta = (TiqueteElectronicoCondicionVenta)Enum.Parse(typeof(TiqueteElectronicoCondicionVenta), "Item" + factura.ModoPago);
            tiqueteElectronico.PlazoCredito = factura.ModoPago == "01" ? "0" : "30";

            if (factura.ModoPago != "01")
            {
                // Sales whose condition is not "01" get a single payment method, Item99, and no
                // payment records are read.
                tiqueteElectronico.MedioPago = new TiqueteElectronicoMedioPago[] { (TiqueteElectronicoMedioPago)Enum.Parse(typeof(TiqueteElectronicoMedioPago), "Item99") };
            }
            else
            {
                FacturaMedioPagoLogicaNegocio blFacturaMedioPago = new FacturaMedioPagoLogicaNegocio();
                // Only the first two payment records returned are used.
                medios = blFacturaMedioPago.Consultar(new FacturaMedioPago() { IdFactura = factura.IdFactura }).Take(2).ToList();
                List<TiqueteElectronicoMedioPago> listadoMedioPagos = new List<TiqueteElectronicoMedioPago>();
                foreach (var itemMedioPago in medios)
                {
                    // Stored code "06" is sent as Item99 and "07" as Item04. Every other code
                    // passes through as "Item" plus the code itself.
                    if (itemMedioPago.IdMedioPago == "06")
                    {
                        listadoMedioPagos.Add((TiqueteElectronicoMedioPago)Enum.Parse(typeof(TiqueteElectronicoMedioPago), "Item99"));
                    }
                    else if (itemMedioPago.IdMedioPago == "07")
                    {
                        listadoMedioPagos.Add((TiqueteElectronicoMedioPago)Enum.Parse(typeof(TiqueteElectronicoMedioPago), "Item04"));

                    }
                    else
                    {
                        listadoMedioPagos.Add((TiqueteElectronicoMedioPago)Enum.Parse(typeof(TiqueteElectronicoMedioPago), "Item" + itemMedioPago.IdMedioPago));
                    }
                }
                tiqueteElectronico.MedioPago = listadoMedioPagos.ToArray();
            }

          

            #region Totales

            // Called before any totals are read, so any amounts it updates on the invoice are in
            // place for the sums and TotalImpuestosNeto below.
            blFactura.CarcularMontosFacturaEnviarHacienda(factura);


            // Services ("03") that carry a tax or an exemption count toward gravado in the taxed
            // share of their gross subtotal, (tax − exemption) / tax. For example, a subtotal of
            // 1000 at 13% tax gives 1000 with no exemption, 500 with a 6.5 exemption, and 0 with a
            // 13 exemption. When the tax is 0 but an exemption exists, the share is 0.
            decimal dTotalGravadosNetos = decimal.Round(factura.ListadoFacturaItem.ToList().Where(x => x.Item.TipoArticulo == "03").Where(x => x.ImpuestoPorcentaje != 0 || x.ExoneracionPorcentaje > 0).Sum(y => y.SubTotalSinDescuento() * (y.ImpuestoPorcentaje == 0 ? 0 : (y.ImpuestoPorcentaje - y.ExoneracionPorcentaje) / y.ImpuestoPorcentaje)).Value, 5);

            // Services with neither tax nor exemption count in full as exempt.
            decimal dTotalExentosNetos = decimal.Round(factura.ListadoFacturaItem.ToList().Where(x => x.Item.TipoArticulo == "03").Where(x => x.ImpuestoPorcentaje == 0 && x.ExoneracionPorcentaje == 0).Sum(y => y.SubTotalSinDescuento()), 5);


            // The exonerated share is exemption / tax, or the whole subtotal when the tax is 0.
            // For a subtotal of 1000 at 13% with a 6.5 exemption this gives 500, so the gravado
            // and exonerado parts add back up to 1000. All splits are rounded to 5 decimals.
            decimal dTotalExoneradosNetos = decimal.Round(factura.ListadoFacturaItem.ToList().Where(x => x.Item.TipoArticulo == "03").Where(x => x.ExoneracionPorcentaje > 0).Sum(y => y.SubTotalSinDescuento() * (y.ImpuestoPorcentaje == 0 ? 1 : y.ExoneracionPorcentaje / y.ImpuestoPorcentaje)).Value, 5);


            // The same three splits are repeated for goods, meaning items typed "01" or with no
            // type. Items of any other type fall into none of the six sums.
            decimal dTotalGravadosNetos2 = decimal.Round(factura.ListadoFacturaItem.ToList().Where(x => x.Item.TipoArticulo == "01" || string.IsNullOrEmpty(x.Item.TipoArticulo)).Where(x => x.ImpuestoPorcentaje != 0 || x.ExoneracionPorcentaje > 0).Sum(y => y.SubTotalSinDescuento() * (y.ImpuestoPorcentaje == 0 ? 0 : (y.ImpuestoPorcentaje - y.ExoneracionPorcentaje) / y.ImpuestoPorcentaje)).Value, 5);


            decimal dTotalExentosNetos2 = decimal.Round(factura.ListadoFacturaItem.ToList().Where(x => x.Item.TipoArticulo == "01" || string.IsNullOrEmpty(x.Item.TipoArticulo)).Where(x => x.ImpuestoPorcentaje == 0 && x.ExoneracionPorcentaje == 0).Sum(y => y.SubTotalSinDescuento()), 5);


            decimal dTotalExoneradosNetos2 = decimal.Round(factura.ListadoFacturaItem.ToList().Where(x => x.Item.TipoArticulo == "01" || string.IsNullOrEmpty(x.Item.TipoArticulo)).Where(x => x.ExoneracionPorcentaje > 0).Sum(y => y.SubTotalSinDescuento() * (y.ImpuestoPorcentaje == 0 ? 1 : y.ExoneracionPorcentaje / y.ImpuestoPorcentaje)).Value, 5);




            // TotalVenta is the sum of all six splits, which is the gross subtotals before
            // discounts.
            decimal dTotalDeVenta = decimal.Round(dTotalGravadosNetos + dTotalExentosNetos + dTotalGravadosNetos2 + dTotalExentosNetos2 + dTotalExoneradosNetos2 + dTotalExoneradosNetos, 5);
            // Discounts are summed over every item, whatever its type, and must be non-null
            // because .Value is read.
            decimal dTotalDesc = decimal.Round(factura.ListadoFacturaItem.Sum(y => y.DescuentoMonto).Value, 5);
            decimal dTotalVentaNeta = decimal.Round(dTotalDeVenta - dTotalDesc, 5);
            // The tax total is taken from the invoice, not rebuilt from the items.
            decimal dTotalImpuestos = decimal.Round(factura.TotalImpuestosNeto.Value, 5);
            // For example, a sale of 1000 with a discount of 100 and taxes of 117 gives a net of
            // 900 and a total of 1017.
            decimal dTotalComprobante = decimal.Round(dTotalVentaNeta + dTotalImpuestos, 5);


            // Detail lines are built from the same item list by
            // CrearDetalleTiqueteElectronicoV4_3.
            tiqueteElectronico.DetalleServicio = CrearDetalleTiqueteElectronicoV4_3(factura.ListadoFacturaItem).ToArray();
            tiqueteElectronico.ResumenFactura = new TiqueteElectronicoResumenFactura();
            // Currency "02" is sent as USD with the purchase exchange rate, which must be set. Any
            // other value, including null or empty, is sent as CRC with that rate or 0.
            if (!string.IsNullOrEmpty(factura.Moneda) && factura.Moneda == "02")
            {
                tiqueteElectronico.ResumenFactura.CodigoTipoMoneda = new CodigoMonedaTypeT();
                tiqueteElectronico.ResumenFactura.CodigoTipoMoneda.CodigoMoneda = (CodigoMonedaTypeCodigoMonedaT)Enum.Parse(typeof(CodigoMonedaTypeCodigoMonedaT), "USD");
                tiqueteElectronico.ResumenFactura.CodigoTipoMoneda.TipoCambio = factura.TipoCambioCompra.Value;
            }
            else
            {
                tiqueteElectronico.ResumenFactura.CodigoTipoMoneda = new CodigoMonedaTypeT();
                tiqueteElectronico.ResumenFactura.CodigoTipoMoneda.CodigoMoneda = (CodigoMonedaTypeCodigoMonedaT)Enum.Parse(typeof(CodigoMonedaTypeCodigoMonedaT), "CRC");
                tiqueteElectronico.ResumenFactura.CodigoTipoMoneda.TipoCambio = factura.TipoCambioCompra ?? 0m;
            }
            tiqueteElectronico.ResumenFactura.TotalServGravados = dTotalGravadosNetos;
            // Each Specified flag is true only for a nonzero amount, so empty categories are
            // omitted.
            tiqueteElectronico.ResumenFactura.TotalServGravadosSpecified = dTotalGravadosNetos != 0 ? true : false;

            tiqueteElectronico.ResumenFactura.TotalServExentos = dTotalExentosNetos;
            tiqueteElectronico.ResumenFactura.TotalServExentosSpecified = dTotalExentosNetos != 0 ? true : false;

            tiqueteElectronico.ResumenFactura.TotalServExonerado = dTotalExoneradosNetos;
            tiqueteElectronico.ResumenFactura.TotalServExoneradoSpecified = dTotalExoneradosNetos != 0 ? true : false;

            tiqueteElectronico.ResumenFactura.TotalMercanciasGravadas = dTotalGravadosNetos2;
            tiqueteElectronico.ResumenFactura.TotalMercanciasGravadasSpecified = dTotalGravadosNetos2 != 0 ? true : false;

            tiqueteElectronico.ResumenFactura.TotalMercanciasExentas = dTotalExentosNetos2;
            tiqueteElectronico.ResumenFactura.TotalMercanciasExentasSpecified = dTotalExentosNetos2 != 0 ? true : false;

            tiqueteElectronico.ResumenFactura.TotalMercExonerada = dTotalExoneradosNetos2;
            tiqueteElectronico.ResumenFactura.TotalMercExoneradaSpecified = dTotalExoneradosNetos2 != 0 ? true : false;
            // The combined totals add the service and goods parts of each category.
            tiqueteElectronico.ResumenFactura.TotalGravado = dTotalGravadosNetos + dTotalGravadosNetos2;
            tiqueteElectronico.ResumenFactura.TotalGravadoSpecified = (dTotalGravadosNetos + dTotalGravadosNetos2) != 0 ? true : false;

            tiqueteElectronico.ResumenFactura.TotalExento = dTotalExentosNetos + dTotalExentosNetos2;
            tiqueteElectronico.ResumenFactura.TotalExentoSpecified = (dTotalExentosNetos + dTotalExentosNetos2) != 0 ? true : false;

            tiqueteElectronico.ResumenFactura.TotalExonerado = dTotalExoneradosNetos + dTotalExoneradosNetos2;
            tiqueteElectronico.ResumenFactura.TotalExoneradoSpecified = (dTotalExoneradosNetos + dTotalExoneradosNetos2) != 0 ? true : false;

            tiqueteElectronico.ResumenFactura.TotalVenta = dTotalDeVenta;
            tiqueteElectronico.ResumenFactura.TotalDescuentos = dTotalDesc;
            tiqueteElectronico.ResumenFactura.TotalDescuentosSpecified = dTotalDesc != 0 ? true : false;
            tiqueteElectronico.ResumenFactura.TotalVentaNeta = dTotalVentaNeta;
            tiqueteElectronico.ResumenFactura.TotalImpuesto = dTotalImpuestos;
            tiqueteElectronico.ResumenFactura.TotalImpuestoSpecified = dTotalImpuestos != 0 ? true : false;

            // Returned VAT and other charges start at zero and unspecified. TotalComprobante is
            // first computed with them, then reduced again once the real returned VAT is known.
            tiqueteElectronico.ResumenFactura.TotalIVADevuelto = 0;
            tiqueteElectronico.ResumenFactura.TotalIVADevueltoSpecified = false;


            tiqueteElectronico.ResumenFactura.TotalOtrosCargos = 0;
            tiqueteElectronico.ResumenFactura.TotalOtrosCargosSpecified = false;
            tiqueteElectronico.ResumenFactura.TotalComprobante = dTotalComprobante + tiqueteElectronico.ResumenFactura.TotalOtrosCargos - tiqueteElectronico.ResumenFactura.TotalIVADevuelto;

            //Calculo del IVA devuelto cuando hay medio de pago 02
            if (medios.Exists(x => x.IdMedioPago == "02"))
            {
                // Returned VAT applies only when a payment with code "02" was recorded and at
                // least one service item is flagged as a health service.
                if (factura.ListadoFacturaItem.Exists(x => x.Item.TipoArticulo == "03" && x.Item.EsServicioDeSalud == true))
                {
                    // With a single payment record, that payment covers the sale, so the full tax
                    // of those health-service items is returned.
                    if (medios.Count == 1)
                        tiqueteElectronico.ResumenFactura.TotalIVADevuelto = factura.ListadoFacturaItem.Where(x => x.Item.TipoArticulo == "03" && x.Item.EsServicioDeSalud == true).Sum(y => y.TotalImpuestos.Value);
                    else
                    {
                        // With two payment records, only the "02" share of the invoice total is
                        // used. For example, 600 paid by "02" on a total of 1000 gives 0.6, so
                        // health-service tax of 130 returns 78.
                        decimal dPorcenCredito = medios.Where(x => x.IdMedioPago == "02").Sum(y => y.Monto.Value) / factura.Total.Value;
                        tiqueteElectronico.ResumenFactura.TotalIVADevuelto = factura.ListadoFacturaItem.Where(x => x.Item.TipoArticulo == "03" && x.Item.EsServicioDeSalud == true).Sum(y => y.TotalImpuestos.Value) * dPorcenCredito;
                    }
                }
            }
            // The flag is set only when an amount was actually computed.
            tiqueteElectronico.ResumenFactura.TotalIVADevueltoSpecified = tiqueteElectronico.ResumenFactura.TotalIVADevuelto != 0;
            // The returned VAT is deducted from the total here; in the earlier example, 1017 − 78
            // = 939.
            tiqueteElectronico.ResumenFactura.TotalComprobante -= tiqueteElectronico.ResumenFactura.TotalIVADevuelto;

            #endregion

            tiqueteElectronico.Otros = new TiqueteElectronicoOtros();
            ClienteLogicaNegocio clienteLogicaNegocio = new ClienteLogicaNegocio();
            // The customer is fetched by the invoice's IdCliente. If none is found, no Receptor is
            // written.
            Cliente cliente = clienteLogicaNegocio.Obtener(new Cliente() { IdCliente = factura.IdCliente });
            if (cliente != null)
            {
                ParametroLogicaNegocio blParametro = new ParametroLogicaNegocio();
                // Parameter 62 with value "1" together with the customer's NoEnviarTiqElec set to
                // true suppresses the receiver block. If the parameter is missing, nothing is
                // suppressed.
                Parametro parametro = blParametro.Obtener(new Parametro() { IdParametro = 62 });

                if (!(parametro != null && (parametro.Valor == "1" && cliente.NoEnviarTiqElec == true)))
                {
                    if (cedulaExiste)
                    {
                        tiqueteElectronico.Receptor = new ReceptorTypeT();
                        tiqueteElectronico.Receptor.Nombre = cliente.Nombre;
                        // Identification type "05" goes into IdentificacionExtranjero as plain
                        // text. Any other type builds the typed Identificacion block.
                        if (cliente.TipoIdentificacion != "05")
                        {
                            tiqueteElectronico.Receptor.Identificacion = new IdentificacionTypeT();
                            tiqueteElectronico.Receptor.Identificacion.Numero = cliente.Identificacion;
                            tiqueteElectronico.Receptor.Identificacion.Tipo = (IdentificacionTypeTipoT)Enum.Parse(typeof(IdentificacionTypeTipoT), "Item" + cliente.TipoIdentificacion);
                        }
                        else
                        {
                            tiqueteElectronico.Receptor.IdentificacionExtranjero = cliente.Identificacion;
                        }

                        tiqueteElectronico.Receptor.NombreComercial = cliente.Nombre;
                        tiqueteElectronico.Receptor.CorreoElectronico = cliente.CorreoElectronico;


                        if (factura != null)
                        {
                            // When the invoice names a customer branch that is found, the branch
                            // name replaces NombreComercial. Its email is used only if non-empty,
                            // otherwise the customer's email is kept.
                            if (factura.IdClienteSucursal != null)
                            {
                                LogicaNegocios.Ventas.ClienteSucursalLogicaNegocios clienteSucursalLogicaNegocios = new LogicaNegocios.Ventas.ClienteSucursalLogicaNegocios();
                                var clienteSucursal2 = clienteSucursalLogicaNegocios.Obtener(null, null, factura.IdClienteSucursal).FirstOrDefault();
                                if (clienteSucursal2 != null)
                                {
                                    tiqueteElectronico.Receptor.NombreComercial = clienteSucursal2.Nombre;
                                    tiqueteElectronico.Receptor.CorreoElectronico = !string.IsNullOrEmpty(clienteSucursal2.CorreoElectronico) ? clienteSucursal2.CorreoElectronico : cliente.CorreoElectronico;
                                }
                            }
                        }
                    }
                }
            }

            // A referenced invoice takes precedence; the invoice's own Referencia fields are read
            // only when IdFacturaReferencia is null. If the referenced invoice is not found, no
            // reference is written.
            if (factura.IdFacturaReferencia != null)
            {
                Factura facturaReferencia = blFactura.ObtenerFacturaConDetalle(new Factura() { IdFactura = factura.IdFacturaReferencia });
                if (facturaReferencia != null)
                {
                    string tipoDoc = "";
                    string razon = "Referencia a otro documento por tiquete rechazado";

                    // The referenced document keeps type "01" only if it was "01"; any other type
                    // is sent as "04".
                    if (facturaReferencia.TipoComprobanteElectronico == "01")
                    {
                        tipoDoc = "01";
                    }
                    else tipoDoc = "04";

                    // The reference carries the referenced invoice's Clave and registration date,
                    // which must be set. Its code is always Item04 and its reason is fixed text.
                    tiqueteElectronico.InformacionReferencia = new TiqueteElectronicoInformacionReferencia[]
                    {
                        new TiqueteElectronicoInformacionReferencia()
                        {
                            TipoDoc = (TiqueteElectronicoInformacionReferenciaTipoDoc)Enum.Parse(typeof(TiqueteElectronicoInformacionReferenciaTipoDoc), "Item"+tipoDoc),
                            Numero = facturaReferencia.Clave,
                            FechaEmision = facturaReferencia.FechaRegistro.Value,
                            Codigo = (TiqueteElectronicoInformacionReferenciaCodigo)Enum.Parse(typeof(TiqueteElectronicoInformacionReferenciaCodigo),"Item04" ),
                            Razon = razon
                        }
                    };
                }
            }
            else if (!string.IsNullOrEmpty(factura.ReferenciaTipoDocumento) && !string.IsNullOrEmpty(factura.ReferenciaCodigoReferencia) && !string.IsNullOrEmpty(factura.ReferenciaNumeroDocumento))
            {
                // Manual reference fields are used only when type, code and number are all
                // non-empty. ReferenciaFecha must then be set, since .Value is read.
                tiqueteElectronico.InformacionReferencia = new TiqueteElectronicoInformacionReferencia[]
                    {
                        new TiqueteElectronicoInformacionReferencia()
                        {
                            TipoDoc = (TiqueteElectronicoInformacionReferenciaTipoDoc)Enum.Parse(typeof(TiqueteElectronicoInformacionReferenciaTipoDoc), "Item"+factura.ReferenciaTipoDocumento),
                            Numero = factura.ReferenciaNumeroDocumento,
                            FechaEmision = factura.ReferenciaFecha.Value,
                            Codigo = (TiqueteElectronicoInformacionReferenciaCodigo)Enum.Parse(typeof(TiqueteElectronicoInformacionReferenciaCodigo),"Item"+factura.ReferenciaCodigoReferencia ),
                            Razon = factura.ReferenciaRazon
                        }
                    };
            }

            // The populated object is returned unserialized; the caller handles the XML output.
            return tiqueteElectronico;
        }
    }
}
