using System;
using System.Collections.Generic;
using System.Linq;
using FacturaElectronicaV_4_3;
using BelbeFen.PuntoVenta.Entidades;

namespace BelbeFen.PuntoVenta.LogicaNegocio
{
    public partial class ComprobanteElectronicoLogicaNegocio
    {
        private FacturaElectronicaV_4_3.TiqueteElectronico HaciendaCRI_CrearXML_TiqueteElectronicoV4_3(global::BelbeFen.PuntoVenta.Entidades.ComprobanteElectronico comprobanteElectronico, bool cedulaExiste)
        {

            FacturaLogicaNegocio bl = new FacturaLogicaNegocio();
            Factura factura = bl.ObtenerFacturaConDetalle(new Factura() { IdFactura = Convert.ToInt32(comprobanteElectronico.IdEmitio) });

            FacturaItemLogicaNegocio blItem = new FacturaItemLogicaNegocio();
            List<FacturaItem> listadoFacturaItem = new List<FacturaItem>();
            listadoFacturaItem = blItem.ConsultarConDetalle(new FacturaItem() { IdFactura = factura.IdFactura });
            factura.ListadoFacturaItem = listadoFacturaItem;

            EmisorFacturaElectronicaLogicaNegocio blEmisor = new EmisorFacturaElectronicaLogicaNegocio();
            EmisorFacturaElectronica emisor = blEmisor.Obtener(new EmisorFacturaElectronica() { IdEmisorFacturaElectronica = comprobanteElectronico.IdEmisorCE == null ? 1 : comprobanteElectronico.IdEmisorCE });
            List<FacturaMedioPago> medios = new List<FacturaMedioPago>();

            FacturaElectronicaV_4_3.TiqueteElectronico exm = new FacturaElectronicaV_4_3.TiqueteElectronico();
            exm.Clave = comprobanteElectronico.Clave;
            exm.NumeroConsecutivo = comprobanteElectronico.NumeroConsecutivo;
            exm.FechaEmision = comprobanteElectronico.Fecha.Value;
            exm.Emisor = new EmisorTypeT();
            exm.Emisor.Nombre = emisor.NombreComercial;
            exm.Emisor.Identificacion = new IdentificacionTypeT();
            exm.Emisor.Identificacion.Numero = emisor.Identificacion;
            exm.Emisor.Identificacion.Tipo = (IdentificacionTypeTipoT)Enum.Parse(typeof(IdentificacionTypeTipo), "Item" + emisor.TipoIdentificacion);
            exm.Emisor.NombreComercial = emisor.NombreComercial;
            exm.Emisor.Ubicacion = new UbicacionTypeT();
            exm.Emisor.Ubicacion.Provincia = emisor.IdProvincia.ToString();
            exm.Emisor.Ubicacion.Canton = emisor.IdCanton.Value.ToString("00");
            exm.Emisor.Ubicacion.Distrito = emisor.IdDistrito.Value.ToString("00");
            exm.Emisor.Ubicacion.Barrio = "01";
            exm.Emisor.Ubicacion.OtrasSenas = emisor.OtrasSennas;
            exm.Emisor.Telefono = new TelefonoTypeT();
            exm.Emisor.Telefono.CodigoPais = "506";
            exm.Emisor.Telefono.NumTelefono = emisor.Telefono.ToString() ?? "";
            exm.Emisor.CorreoElectronico = emisor.CorreoElectronico;
            exm.CodigoActividad = emisor.CodigoActividad;
            if (!string.IsNullOrEmpty(factura.CodigoActividad))
            {
                exm.CodigoActividad = LlenarCodigoActividad(factura.CodigoActividad);
            }
            exm.CondicionVenta = (TiqueteElectronicoCondicionVenta)Enum.Parse(typeof(TiqueteElectronicoCondicionVenta), "Item" + factura.ModoPago);
            exm.PlazoCredito = factura.ModoPago == "01" ? "0" : "30";

            if (factura.ModoPago != "01")
            {
                exm.MedioPago = new TiqueteElectronicoMedioPago[] { (TiqueteElectronicoMedioPago)Enum.Parse(typeof(TiqueteElectronicoMedioPago), "Item99") };
            }
            else
            {
                FacturaMedioPagoLogicaNegocio blFacturaMedioPago = new FacturaMedioPagoLogicaNegocio();
                medios = blFacturaMedioPago.Consultar(new FacturaMedioPago() { IdFactura = factura.IdFactura }).Take(2).ToList();
                List<TiqueteElectronicoMedioPago> listadoMedioPagos = new List<TiqueteElectronicoMedioPago>();
                foreach (var itemMedioPago in medios)
                {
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
                exm.MedioPago = listadoMedioPagos.ToArray();
            }

          

            #region Totales

            bl.CarcularMontosFacturaEnviarHacienda(factura);


            decimal dTotalGravadosNetos = decimal.Round(factura.ListadoFacturaItem.ToList().Where(x => x.Item.TipoArticulo == "03").Where(x => x.ImpuestoPorcentaje != 0 || x.ExoneracionPorcentaje > 0).Sum(y => y.SubTotalSinDescuento() * (y.ImpuestoPorcentaje == 0 ? 0 : (y.ImpuestoPorcentaje - y.ExoneracionPorcentaje) / y.ImpuestoPorcentaje)).Value, 5);

            decimal dTotalExentosNetos = decimal.Round(factura.ListadoFacturaItem.ToList().Where(x => x.Item.TipoArticulo == "03").Where(x => x.ImpuestoPorcentaje == 0 && x.ExoneracionPorcentaje == 0).Sum(y => y.SubTotalSinDescuento()), 5);


            decimal dTotalExoneradosNetos = decimal.Round(factura.ListadoFacturaItem.ToList().Where(x => x.Item.TipoArticulo == "03").Where(x => x.ExoneracionPorcentaje > 0).Sum(y => y.SubTotalSinDescuento() * (y.ImpuestoPorcentaje == 0 ? 1 : y.ExoneracionPorcentaje / y.ImpuestoPorcentaje)).Value, 5);


            decimal dTotalGravadosNetos2 = decimal.Round(factura.ListadoFacturaItem.ToList().Where(x => x.Item.TipoArticulo == "01" || string.IsNullOrEmpty(x.Item.TipoArticulo)).Where(x => x.ImpuestoPorcentaje != 0 || x.ExoneracionPorcentaje > 0).Sum(y => y.SubTotalSinDescuento() * (y.ImpuestoPorcentaje == 0 ? 0 : (y.ImpuestoPorcentaje - y.ExoneracionPorcentaje) / y.ImpuestoPorcentaje)).Value, 5);


            decimal dTotalExentosNetos2 = decimal.Round(factura.ListadoFacturaItem.ToList().Where(x => x.Item.TipoArticulo == "01" || string.IsNullOrEmpty(x.Item.TipoArticulo)).Where(x => x.ImpuestoPorcentaje == 0 && x.ExoneracionPorcentaje == 0).Sum(y => y.SubTotalSinDescuento()), 5);


            decimal dTotalExoneradosNetos2 = decimal.Round(factura.ListadoFacturaItem.ToList().Where(x => x.Item.TipoArticulo == "01" || string.IsNullOrEmpty(x.Item.TipoArticulo)).Where(x => x.ExoneracionPorcentaje > 0).Sum(y => y.SubTotalSinDescuento() * (y.ImpuestoPorcentaje == 0 ? 1 : y.ExoneracionPorcentaje / y.ImpuestoPorcentaje)).Value, 5);




            decimal dTotalDeVenta = decimal.Round(dTotalGravadosNetos + dTotalExentosNetos + dTotalGravadosNetos2 + dTotalExentosNetos2 + dTotalExoneradosNetos2 + dTotalExoneradosNetos, 5);
            decimal dTotalDesc = decimal.Round(factura.ListadoFacturaItem.Sum(y => y.DescuentoMonto).Value, 5);
            decimal dTotalVentaNeta = decimal.Round(dTotalDeVenta - dTotalDesc, 5);
            decimal dTotalImpuestos = decimal.Round(factura.TotalImpuestosNeto.Value, 5);
            decimal dTotalComprobante = decimal.Round(dTotalVentaNeta + dTotalImpuestos, 5);


            exm.DetalleServicio = CrearDetalleTiqueteElectronicoV4_3(factura.ListadoFacturaItem).ToArray();
            exm.ResumenFactura = new TiqueteElectronicoResumenFactura();
            if (!string.IsNullOrEmpty(factura.Moneda) && factura.Moneda == "02")
            {
                exm.ResumenFactura.CodigoTipoMoneda = new CodigoMonedaTypeT();
                exm.ResumenFactura.CodigoTipoMoneda.CodigoMoneda = (CodigoMonedaTypeCodigoMonedaT)Enum.Parse(typeof(CodigoMonedaTypeCodigoMonedaT), "USD");
                exm.ResumenFactura.CodigoTipoMoneda.TipoCambio = factura.TipoCambioCompra.Value;
            }
            else
            {
                exm.ResumenFactura.CodigoTipoMoneda = new CodigoMonedaTypeT();
                exm.ResumenFactura.CodigoTipoMoneda.CodigoMoneda = (CodigoMonedaTypeCodigoMonedaT)Enum.Parse(typeof(CodigoMonedaTypeCodigoMonedaT), "CRC");
                exm.ResumenFactura.CodigoTipoMoneda.TipoCambio = factura.TipoCambioCompra ?? 0m;
            }
            exm.ResumenFactura.TotalServGravados = dTotalGravadosNetos;
            exm.ResumenFactura.TotalServGravadosSpecified = dTotalGravadosNetos != 0 ? true : false;

            exm.ResumenFactura.TotalServExentos = dTotalExentosNetos;
            exm.ResumenFactura.TotalServExentosSpecified = dTotalExentosNetos != 0 ? true : false;

            exm.ResumenFactura.TotalServExonerado = dTotalExoneradosNetos;
            exm.ResumenFactura.TotalServExoneradoSpecified = dTotalExoneradosNetos != 0 ? true : false;

            exm.ResumenFactura.TotalMercanciasGravadas = dTotalGravadosNetos2;
            exm.ResumenFactura.TotalMercanciasGravadasSpecified = dTotalGravadosNetos2 != 0 ? true : false;

            exm.ResumenFactura.TotalMercanciasExentas = dTotalExentosNetos2;
            exm.ResumenFactura.TotalMercanciasExentasSpecified = dTotalExentosNetos2 != 0 ? true : false;

            exm.ResumenFactura.TotalMercExonerada = dTotalExoneradosNetos2;
            exm.ResumenFactura.TotalMercExoneradaSpecified = dTotalExoneradosNetos2 != 0 ? true : false;
            exm.ResumenFactura.TotalGravado = dTotalGravadosNetos + dTotalGravadosNetos2;
            exm.ResumenFactura.TotalGravadoSpecified = (dTotalGravadosNetos + dTotalGravadosNetos2) != 0 ? true : false;

            exm.ResumenFactura.TotalExento = dTotalExentosNetos + dTotalExentosNetos2;
            exm.ResumenFactura.TotalExentoSpecified = (dTotalExentosNetos + dTotalExentosNetos2) != 0 ? true : false;

            exm.ResumenFactura.TotalExonerado = dTotalExoneradosNetos + dTotalExoneradosNetos2;
            exm.ResumenFactura.TotalExoneradoSpecified = (dTotalExoneradosNetos + dTotalExoneradosNetos2) != 0 ? true : false;

            exm.ResumenFactura.TotalVenta = dTotalDeVenta;
            exm.ResumenFactura.TotalDescuentos = dTotalDesc;
            exm.ResumenFactura.TotalDescuentosSpecified = dTotalDesc != 0 ? true : false;
            exm.ResumenFactura.TotalVentaNeta = dTotalVentaNeta;
            exm.ResumenFactura.TotalImpuesto = dTotalImpuestos;
            exm.ResumenFactura.TotalImpuestoSpecified = dTotalImpuestos != 0 ? true : false;

            exm.ResumenFactura.TotalIVADevuelto = 0;
            exm.ResumenFactura.TotalIVADevueltoSpecified = false;


            exm.ResumenFactura.TotalOtrosCargos = 0;
            exm.ResumenFactura.TotalOtrosCargosSpecified = false;
            exm.ResumenFactura.TotalComprobante = dTotalComprobante + exm.ResumenFactura.TotalOtrosCargos - exm.ResumenFactura.TotalIVADevuelto;

            //Calculo del IVA devuelto cuando hay medio de pago 02
            if (medios.Exists(x => x.IdMedioPago == "02"))
            {
                if (factura.ListadoFacturaItem.Exists(x => x.Item.TipoArticulo == "03" && x.Item.EsServicioDeSalud == true))
                {
                    if (medios.Count == 1)
                        exm.ResumenFactura.TotalIVADevuelto = factura.ListadoFacturaItem.Where(x => x.Item.TipoArticulo == "03" && x.Item.EsServicioDeSalud == true).Sum(y => y.TotalImpuestos.Value);
                    else
                    {
                        decimal dPorcenCredito = medios.Where(x => x.IdMedioPago == "02").Sum(y => y.Monto.Value) / factura.Total.Value;
                        exm.ResumenFactura.TotalIVADevuelto = factura.ListadoFacturaItem.Where(x => x.Item.TipoArticulo == "03" && x.Item.EsServicioDeSalud == true).Sum(y => y.TotalImpuestos.Value) * dPorcenCredito;
                    }
                }
            }
            exm.ResumenFactura.TotalIVADevueltoSpecified = exm.ResumenFactura.TotalIVADevuelto != 0;
            exm.ResumenFactura.TotalComprobante -= exm.ResumenFactura.TotalIVADevuelto;

            #endregion

            exm.Otros = new TiqueteElectronicoOtros();
            ClienteLogicaNegocio clienteLogicaNegocio = new ClienteLogicaNegocio();
            Cliente cliente = clienteLogicaNegocio.Obtener(new Cliente() { IdCliente = factura.IdCliente });
            if (cliente != null)
            {
                ParametroLogicaNegocio blParametro = new ParametroLogicaNegocio();
                Parametro parametro = blParametro.Obtener(new Parametro() { IdParametro = 62 });

                if (!(parametro != null && (parametro.Valor == "1" && cliente.NoEnviarTiqElec == true)))
                {
                    if (cedulaExiste)
                    {
                        exm.Receptor = new ReceptorTypeT();
                        exm.Receptor.Nombre = cliente.Nombre;
                        if (cliente.TipoIdentificacion != "05")
                        {
                            exm.Receptor.Identificacion = new IdentificacionTypeT();
                            exm.Receptor.Identificacion.Numero = cliente.Identificacion;
                            exm.Receptor.Identificacion.Tipo = (IdentificacionTypeTipoT)Enum.Parse(typeof(IdentificacionTypeTipoT), "Item" + cliente.TipoIdentificacion);
                        }
                        else
                        {
                            exm.Receptor.IdentificacionExtranjero = cliente.Identificacion;
                        }

                        exm.Receptor.NombreComercial = cliente.Nombre;
                        exm.Receptor.CorreoElectronico = cliente.CorreoElectronico;


                        if (factura != null)
                        {
                            if (factura.IdClienteSucursal != null)
                            {
                                LogicaNegocios.Ventas.ClienteSucursalLogicaNegocios clienteSucursalLogicaNegocios = new LogicaNegocios.Ventas.ClienteSucursalLogicaNegocios();
                                var clienteSucursal2 = clienteSucursalLogicaNegocios.Obtener(null, null, factura.IdClienteSucursal).FirstOrDefault();
                                if (clienteSucursal2 != null)
                                {
                                    exm.Receptor.NombreComercial = clienteSucursal2.Nombre;
                                    exm.Receptor.CorreoElectronico = !string.IsNullOrEmpty(clienteSucursal2.CorreoElectronico) ? clienteSucursal2.CorreoElectronico : cliente.CorreoElectronico;
                                }
                            }
                        }
                    }
                }
            }

            if (factura.IdFacturaReferencia != null)
            {
                Factura facturaReferencia = bl.ObtenerFacturaConDetalle(new Factura() { IdFactura = factura.IdFacturaReferencia });
                if (facturaReferencia != null)
                {
                    string tipoDoc = "";
                    string razon = "Referencia a otro documento por tiquete rechazado";

                    if (facturaReferencia.TipoComprobanteElectronico == "01")
                    {
                        tipoDoc = "01";
                    }
                    else tipoDoc = "04";

                    exm.InformacionReferencia = new TiqueteElectronicoInformacionReferencia[]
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
                exm.InformacionReferencia = new TiqueteElectronicoInformacionReferencia[]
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

            return exm;
        }
    }
}
