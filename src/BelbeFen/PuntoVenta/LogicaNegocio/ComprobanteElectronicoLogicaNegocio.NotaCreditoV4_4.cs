using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Comun;
using System.IO.Compression;
using System.Xml.Serialization;
using MonkeyPrint;
using Newtonsoft.Json;
using System.Net.Cache;
using System.Security.Cryptography;


namespace BelbeFen.PuntoVenta.LogicaNegocio
{
    public partial class ComprobanteElectronicoLogicaNegocio
    {
        private FacturaElectronicaV_4_4.NotaCreditoElectronica HaciendaCRI_CrearXML_NotaCreditoElectronicaV4_4(BelbeFen.PuntoVenta.Entidades.ComprobanteElectronico comprobanteElectronico)
        {
            FacturaElectronicaV_4_4.NotaCreditoElectronica nt = new FacturaElectronicaV_4_4.NotaCreditoElectronica();

            NotaClienteLogicaNegocio nlndato = new NotaClienteLogicaNegocio();
            BelbeFen.PuntoVenta.Entidades.NotaCliente notaCliente = nlndato.Obtener(new BelbeFen.PuntoVenta.Entidades.NotaCliente()
            {
                IdNotaCliente = Convert.ToInt32(comprobanteElectronico.IdEmitio)
            });

            NotaClienteItemLogicaNegocio nilndato = new NotaClienteItemLogicaNegocio();
            List<BelbeFen.PuntoVenta.Entidades.NotaClienteItem> notaClienteItems = nilndato.Consultar(new BelbeFen.PuntoVenta.Entidades.NotaClienteItem()
            {
                IdNotaCliente = notaCliente.IdNotaCliente
            });

            FacturaLogicaNegocio flndato = new FacturaLogicaNegocio();
            BelbeFen.PuntoVenta.Entidades.Factura fc;
            if (notaCliente.IdFactura != null)
            {
                fc = flndato.ObtenerFacturaConDetalle(new BelbeFen.PuntoVenta.Entidades.Factura()
                {
                    IdFactura = notaCliente.IdFactura,
                });
                notaCliente.ModoPago = fc.ModoPago;
            }
            else
            {
                fc = new BelbeFen.PuntoVenta.Entidades.Factura();
            }


            FacturaItemLogicaNegocio filndato = new FacturaItemLogicaNegocio();
            List<BelbeFen.PuntoVenta.Entidades.FacturaItem> facturaItems = new List<BelbeFen.PuntoVenta.Entidades.FacturaItem>();


            if (notaCliente.InformacionReferenciaTipoDocumento == "03" || notaCliente.InformacionReferenciaCodigo == "03" || string.IsNullOrEmpty(notaCliente.InformacionReferenciaTipoDocumento))
            {
                foreach (BelbeFen.PuntoVenta.Entidades.NotaClienteItem item in notaClienteItems)
                {
                    BelbeFen.PuntoVenta.Entidades.FacturaItem facturaItem = new BelbeFen.PuntoVenta.Entidades.FacturaItem();

                    if (item.IdFactura == null)
                        item.IdFactura = 0;


                    List<BelbeFen.PuntoVenta.Entidades.FacturaItem> lstFacturaItems = filndato.Consultar(new BelbeFen.PuntoVenta.Entidades.FacturaItem
                    {
                        IdFactura = item.IdFactura,
                        NumeroLinea = item.NumeroLinea ?? 0,
                    });

                    facturaItem = lstFacturaItems.Count == 0 ? new BelbeFen.PuntoVenta.Entidades.FacturaItem() : lstFacturaItems.First();

                    facturaItem.PrecioConImpuesto = item.PrecioConImpuesto;
                    facturaItem.PrecioSinImpuesto = item.PrecioSinImpuesto;
                    facturaItem.Total = item.Total;
                    facturaItem.Comentario = item.Comentario;
                    facturaItem.SubTotal = item.SubTotal;
                    facturaItem.DescuentoPorcentaje = item.DescuentoPorcentaje;
                    facturaItem.DescuentoMonto = item.DescuentoMonto;
                    facturaItem.TotalImpuestos = item.TotalImpuestos;

                    facturaItem.ExoneracionMonto = (item.ExoneracionMonto ?? 0) / item.Cantidad * item.Cantidad;
                    facturaItem.Cantidad = item.Cantidad;
                    facturaItem.ImpuestoPorcentaje = item.ImpuestoPorcentaje;

                    facturaItem.Cabys = LlenarCodigoCabys((item.Cabys ?? "").Trim());

                    fc.ListadoFacturaItem.Add(facturaItem);
                }
            }
            else if (notaCliente.InformacionReferenciaTipoDocumento == "01")
            {
                facturaItems = filndato.ConsultarConDetalle(new BelbeFen.PuntoVenta.Entidades.FacturaItem
                {
                    IdFactura = fc.IdFactura
                });
                fc.ListadoFacturaItem = facturaItems;
            }


            EmisorFacturaElectronicaLogicaNegocio efelndato = new EmisorFacturaElectronicaLogicaNegocio();
            BelbeFen.PuntoVenta.Entidades.EmisorFacturaElectronica efe = efelndato.Obtener(new BelbeFen.PuntoVenta.Entidades.EmisorFacturaElectronica()
            {
                IdEmisorFacturaElectronica = comprobanteElectronico.IdEmisorCE == null ? 1 : comprobanteElectronico.IdEmisorCE
            });

            ParametroLogicaNegocio parndato = new ParametroLogicaNegocio();
            List<BelbeFen.PuntoVenta.Entidades.Parametro> parametros = parndato.ObtenerTodos();

            List<BelbeFen.PuntoVenta.Entidades.FacturaMedioPago> facturaMedioPagos = new List<BelbeFen.PuntoVenta.Entidades.FacturaMedioPago>();


            //INFORMACION EMISOR
            nt.Clave = comprobanteElectronico.Clave;
            nt.NumeroConsecutivo = comprobanteElectronico.NumeroConsecutivo;
            nt.FechaEmision = (DateTime)comprobanteElectronico.Fecha;

            nt.Emisor = new FacturaElectronicaV_4_4.EmisorTypeNC();
            nt.Emisor.Nombre = efe.NombreComercial;

            nt.Emisor.Identificacion = new FacturaElectronicaV_4_4.IdentificacionTypeNC();
            nt.Emisor.Identificacion.Numero = efe.Identificacion;
            nt.Emisor.Identificacion.Tipo = (FacturaElectronicaV_4_4.IdentificacionTypeTipoNC)Enum.Parse(typeof(FacturaElectronicaV_4_3.IdentificacionTypeTipo), "Item" + efe.TipoIdentificacion);

            nt.Emisor.NombreComercial = efe.NombreComercial;

            nt.Emisor.Ubicacion = new FacturaElectronicaV_4_4.UbicacionTypeNC();

            nt.Emisor.Ubicacion.Provincia = efe.IdProvincia.ToString();
            nt.Emisor.Ubicacion.Canton = efe.IdCanton.Value.ToString("00");
            nt.Emisor.Ubicacion.Distrito = efe.IdDistrito.Value.ToString("00");
            nt.Emisor.Ubicacion.Barrio = "Barrio No indicado";
            nt.Emisor.Ubicacion.OtrasSenas = efe.OtrasSennas;

            nt.Emisor.Telefono = new FacturaElectronicaV_4_4.TelefonoTypeNC();
            nt.Emisor.Telefono.CodigoPais = "506";
            nt.Emisor.Telefono.NumTelefono = efe.Telefono.ToString() ?? "";

            nt.Emisor.CorreoElectronico = efe.CorreoElectronico.Split(';');

            nt.CodigoActividadEmisor = efe.CodigoActividad;

            nt.ProveedorSistemas = Utilidades.ObtenerIdentificacionProveedorSistemas();


            //Codigo actividad
            if (!string.IsNullOrEmpty(fc.CodigoActividad))
            {
                nt.CodigoActividadEmisor = fc.CodigoActividad;
            }
            //Codigo actividad cliente
            if (!string.IsNullOrEmpty(fc.ActividadCliente))
            {
                nt.CodigoActividadReceptor = fc.ActividadCliente;
            }





            //INFORMACION SOBRE LOS MEDIOS DE PAGO Y CONDICIONES
            nt.CondicionVenta = (FacturaElectronicaV_4_4.NotaCreditoElectronicaCondicionVenta)Enum.Parse(typeof(FacturaElectronicaV_4_4.NotaCreditoElectronicaCondicionVenta), "Item" + notaCliente.ModoPago);

            if (fc.ModoPago == "02")
            {
                nt.PlazoCredito = "30";
            }



            //INFORMACION SOBRE EL TOTALES Y MEDIOS QUE SE REALIZO EL PAGO
            nt.ResumenFactura = new FacturaElectronicaV_4_4.NotaCreditoElectronicaResumenFactura();

            if (fc.ModoPago == "01")
            {

                FacturaMedioPagoLogicaNegocio mplndato = new FacturaMedioPagoLogicaNegocio();
                BelbeFen.PuntoVenta.Entidades.FacturaMedioPago mp = mplndato.Consultar(new BelbeFen.PuntoVenta.Entidades.FacturaMedioPago
                {
                    IdFactura = fc.IdFactura,
                }).ToList().First();


                List<FacturaElectronicaV_4_4.NotaCreditoElectronicaResumenFacturaMedioPago> mediosDePago = new List<FacturaElectronicaV_4_4.NotaCreditoElectronicaResumenFacturaMedioPago>();
                FacturaElectronicaV_4_4.NotaCreditoElectronicaResumenFacturaMedioPago mpdpp = new FacturaElectronicaV_4_4.NotaCreditoElectronicaResumenFacturaMedioPago();

                if (mp.IdMedioPago == "04")
                {
                    mpdpp.TipoMedioPago = FacturaElectronicaV_4_4.NotaCreditoElectronicaResumenFacturaMedioPagoTipoMedioPago.Item04;
                }
                else if (mp.IdMedioPago == "07")
                {
                    mpdpp.TipoMedioPago = FacturaElectronicaV_4_4.NotaCreditoElectronicaResumenFacturaMedioPagoTipoMedioPago.Item07;
                }
                else if (mp.IdMedioPago == "03")
                {
                    mpdpp.TipoMedioPago = FacturaElectronicaV_4_4.NotaCreditoElectronicaResumenFacturaMedioPagoTipoMedioPago.Item03;
                }
                else if (mp.IdMedioPago == "02")
                {
                    mpdpp.TipoMedioPago = FacturaElectronicaV_4_4.NotaCreditoElectronicaResumenFacturaMedioPagoTipoMedioPago.Item02;
                }
                else
                {
                    mpdpp.TipoMedioPago = FacturaElectronicaV_4_4.NotaCreditoElectronicaResumenFacturaMedioPagoTipoMedioPago.Item01;
                }

                mp.Monto = notaCliente.Total;


                mpdpp.TipoMedioPagoSpecified = true;
                mpdpp.TotalMedioPagoSpecified = true;
                mpdpp.TotalMedioPago = System.Math.Round((decimal)mp.Monto, 5);

                mediosDePago.Add(mpdpp);


                nt.ResumenFactura.MedioPago = mediosDePago.ToArray();
            }


            //CALCULO DE LOS MONTOS
            flndato.CarcularMontosFacturaEnviarHacienda(fc);


            foreach (BelbeFen.PuntoVenta.Entidades.FacturaItem item in fc.ListadoFacturaItem)
            {
                decimal impuesto = item.ImpuestoPorcentaje ?? 0;
                if (string.IsNullOrEmpty(item.TarifaImpuesto))
                {
                    //switch para extraer el tipo de impuesto de la linea respectiva -  en base la estructura 1.0
                    string codigoImpuesto = "";
                    switch (impuesto)//Tarifa procentual
                    {
                        case 0:
                            codigoImpuesto = "01";//0%
                            break;
                        case 1:
                            codigoImpuesto = "02";//reducida 1%
                            break;
                        case 2:
                            codigoImpuesto = "03";//reducida 2%
                            break;
                        case 4:
                            codigoImpuesto = "04";//reducida 4%
                            break;
                        case 13:
                            codigoImpuesto = "08";//general 13%
                            break;
                        case 8:
                            codigoImpuesto = "07";//8%
                            break;
                        default:
                            codigoImpuesto = "01";//0%
                            break;
                    }

                    item.TarifaImpuesto = codigoImpuesto;
                }

                if (string.IsNullOrEmpty(item.CodigoImpuesto))
                {
                    item.CodigoImpuesto = "01";//0%
                }

                // Tipo Articulo del Item
                item.TipoArticulo = Comun.Utilidades.ObtenerTipoArticulo(item.Cabys);
                item.Item.TipoArticulo = item.TipoArticulo;
            }


            //Gravadados
            List<BelbeFen.PuntoVenta.Entidades.FacturaItem> fnd = fc.ListadoFacturaItem.Where(x => x.TipoArticulo == "03").ToList();


            //Calculamos el total base imponibles, o mayor a 0
            decimal totalGravadosServicios = fnd.Where(x => x.ImpuestoPorcentaje != 0 || (x.ExoneracionPorcentaje > 0 && (x.TarifaImpuesto == "02" || x.TarifaImpuesto == "03" || x.TarifaImpuesto == "04" || x.TarifaImpuesto == "06" || x.TarifaImpuesto == "07" || x.TarifaImpuesto == "08" || x.TarifaImpuesto == "09")))
                                                    .Sum(y => y.SubTotalSinDescuento() * (y.ImpuestoPorcentaje == 0 ? 0 : (y.ImpuestoPorcentaje - y.ExoneracionPorcentaje) / y.ImpuestoPorcentaje)).Value;

            decimal totalExentosServicios = fnd.Where(x => x.ImpuestoPorcentaje == 0 && x.ExoneracionPorcentaje == 0 && (x.TarifaImpuesto == "05" || x.TarifaImpuesto == "10"))
                .Sum(y => y.SubTotalSinDescuento());

            decimal totalExoneradoServicios = fnd.Where(x => x.ExoneracionPorcentaje > 0).Sum(y => y.SubTotalSinDescuento() * (y.ImpuestoPorcentaje == 0 ? 1 : y.ExoneracionPorcentaje / y.ImpuestoPorcentaje)).Value;


            List<BelbeFen.PuntoVenta.Entidades.FacturaItem> mc = fc.ListadoFacturaItem.Where(x => x.TipoArticulo == "01" || string.IsNullOrEmpty(x.Item.TipoArticulo)).ToList();

            decimal totalGravadosBienes = mc.Where(x => x.ImpuestoPorcentaje != 0 || (x.ExoneracionPorcentaje > 0 && (x.TarifaImpuesto == "02" || x.TarifaImpuesto == "03" || x.TarifaImpuesto == "04" || x.TarifaImpuesto == "06" || x.TarifaImpuesto == "07" || x.TarifaImpuesto == "08" || x.TarifaImpuesto == "09"))).Sum(y => y.SubTotalSinDescuento() * (y.ImpuestoPorcentaje == 0 ? 0 : (y.ImpuestoPorcentaje - y.ExoneracionPorcentaje) / y.ImpuestoPorcentaje)).Value;

            decimal totalExentosBienes = mc.Where(x => x.ImpuestoPorcentaje == 0 && x.ExoneracionPorcentaje == 0 && (x.TarifaImpuesto == "05" || x.TarifaImpuesto == "10")).Sum(y => y.SubTotalSinDescuento());

            decimal totalExoneradoBienes = mc.Where(x => x.ExoneracionPorcentaje > 0).Sum(y => y.SubTotalSinDescuento() * (y.ImpuestoPorcentaje == 0 ? 1 : y.ExoneracionPorcentaje / y.ImpuestoPorcentaje)).Value;

            decimal totalServiciosNoSujetos = fnd.Where(x => x.ImpuestoPorcentaje == 0 && x.ExoneracionPorcentaje == 0 && (x.TarifaImpuesto == "01" || x.TarifaImpuesto == "11")).Sum(y => y.SubTotalSinDescuento());

            decimal totalMercNOSujeta = mc.Where(x => x.ImpuestoPorcentaje == 0 && x.ExoneracionPorcentaje == 0 && (x.TarifaImpuesto == "01" || x.TarifaImpuesto == "11")).Sum(y => y.SubTotalSinDescuento());


            //Redondear
            totalGravadosServicios = System.Math.Round(totalGravadosServicios, 5);
            totalExentosServicios = System.Math.Round(totalExentosServicios, 5);
            totalGravadosBienes = System.Math.Round(totalGravadosBienes, 5);
            totalExentosBienes = System.Math.Round(totalExentosBienes, 5);
            totalExoneradoServicios = System.Math.Round(totalExoneradoServicios, 5);
            totalExoneradoBienes = System.Math.Round(totalExoneradoBienes, 5);
            totalServiciosNoSujetos = System.Math.Round(totalServiciosNoSujetos, 5);
            totalMercNOSujeta = System.Math.Round(totalMercNOSujeta, 5);

            //Total Venta
            decimal totalVenta = System.Math.Round(totalGravadosServicios + totalExentosServicios + totalExentosBienes + totalExoneradoServicios + totalGravadosBienes + totalServiciosNoSujetos + totalExoneradoBienes + totalMercNOSujeta, 5);

            decimal totalDescuentos = fc.ListadoFacturaItem.Sum(y => y.DescuentoMonto) ?? 0;
            totalDescuentos = System.Math.Round(totalDescuentos, 5);

            //Total Venta Neta
            decimal totalVentaNeta = System.Math.Round(totalVenta - totalDescuentos, 5);

            nt.DetalleServicio = HaciendaCRI_CrearXML_DetalleNotaCreditoV4_4(fc.ListadoFacturaItem).ToArray();
            decimal totalImpuestos = 0;
            decimal totalAsumidoFabrica = 0;

            foreach (FacturaElectronicaV_4_4.NotaCreditoElectronicaLineaDetalle dt in nt.DetalleServicio)
            {
                totalImpuestos += dt.ImpuestoNeto;
                totalAsumidoFabrica += dt.ImpuestoAsumidoEmisorFabrica;
            }

            //Total Comprobante
            decimal totalComprobante = System.Math.Round(totalVentaNeta + totalImpuestos, 5);


            //Moneda
            if (!string.IsNullOrEmpty(fc.Moneda) && fc.Moneda == "02") //DOLAR
            {
                nt.ResumenFactura.CodigoTipoMoneda = new FacturaElectronicaV_4_4.CodigoMonedaTypeNC();
                nt.ResumenFactura.CodigoTipoMoneda.CodigoMoneda = (FacturaElectronicaV_4_4.CodigoMonedaTypeCodigoMonedaNC)Enum.Parse(typeof(FacturaElectronicaV_4_4.CodigoMonedaTypeCodigoMonedaNC), "USD");
                nt.ResumenFactura.CodigoTipoMoneda.TipoCambio = (decimal)fc.TipoCambioCompra;
            }
            else //COLON
            {
                nt.ResumenFactura.CodigoTipoMoneda = new FacturaElectronicaV_4_4.CodigoMonedaTypeNC();
                nt.ResumenFactura.CodigoTipoMoneda.CodigoMoneda = (FacturaElectronicaV_4_4.CodigoMonedaTypeCodigoMonedaNC)Enum.Parse(typeof(FacturaElectronicaV_4_4.CodigoMonedaTypeCodigoMonedaNC), "CRC");
                nt.ResumenFactura.CodigoTipoMoneda.TipoCambio = 1;
            }



            nt.ResumenFactura.TotalServGravados = totalGravadosServicios;
            nt.ResumenFactura.TotalServGravadosSpecified = true;
            nt.ResumenFactura.TotalServExentos = totalExentosServicios;
            nt.ResumenFactura.TotalServExentosSpecified = true;
            nt.ResumenFactura.TotalServExonerado = totalExoneradoServicios;
            nt.ResumenFactura.TotalServExoneradoSpecified = totalExoneradoServicios != 0;
            nt.ResumenFactura.TotalMercanciasGravadas = totalGravadosBienes;
            nt.ResumenFactura.TotalMercanciasGravadasSpecified = true;
            nt.ResumenFactura.TotalMercanciasExentas = totalExentosBienes;
            nt.ResumenFactura.TotalMercanciasExentasSpecified = true;
            nt.ResumenFactura.TotalMercExonerada = totalExoneradoBienes;
            nt.ResumenFactura.TotalMercExoneradaSpecified = (totalExoneradoBienes == 0 ? false : true);
            nt.ResumenFactura.TotalGravado = totalGravadosServicios + totalGravadosBienes;
            nt.ResumenFactura.TotalGravadoSpecified = true;
            nt.ResumenFactura.TotalExento = totalExentosServicios + totalExentosBienes;
            nt.ResumenFactura.TotalExentoSpecified = true;
            nt.ResumenFactura.TotalExonerado = (totalExoneradoServicios + totalExoneradoBienes);
            nt.ResumenFactura.TotalExoneradoSpecified = (totalExoneradoServicios + totalExoneradoBienes == 0 ? false : true);
            nt.ResumenFactura.TotalVenta = totalVenta;
            nt.ResumenFactura.TotalDescuentos = totalDescuentos;
            nt.ResumenFactura.TotalDescuentosSpecified = (totalDescuentos == 0 ? false : true);
            nt.ResumenFactura.TotalVentaNeta = totalVentaNeta;
            nt.ResumenFactura.TotalImpuesto = totalImpuestos;
            nt.ResumenFactura.TotalImpuestoSpecified = true;
            nt.ResumenFactura.TotalImpAsumEmisorFabrica = totalAsumidoFabrica;
            nt.ResumenFactura.TotalImpAsumEmisorFabricaSpecified = true;
            nt.ResumenFactura.TotalServNoSujeto = totalServiciosNoSujetos;
            nt.ResumenFactura.TotalServNoSujetoSpecified = (totalServiciosNoSujetos == 0 ? false : true);
            nt.ResumenFactura.TotalMercNoSujeta = totalMercNOSujeta;
            nt.ResumenFactura.TotalMercNoSujetaSpecified = (totalMercNOSujeta == 0 ? false : true);
            nt.ResumenFactura.TotalNoSujeto = totalServiciosNoSujetos + totalMercNOSujeta;
            nt.ResumenFactura.TotalNoSujetoSpecified = (totalServiciosNoSujetos + totalMercNOSujeta) == 0 ? false : true;
            nt.ResumenFactura.TotalIVADevuelto = 0;
            nt.ResumenFactura.TotalIVADevueltoSpecified = false;
            nt.ResumenFactura.TotalOtrosCargos = 0;
            nt.ResumenFactura.TotalOtrosCargosSpecified = false;
            nt.ResumenFactura.TotalComprobante = totalComprobante + nt.ResumenFactura.TotalOtrosCargos - nt.ResumenFactura.TotalIVADevuelto;

            if (facturaMedioPagos.Exists(x => x.IdMedioPago == "02") && fc.ListadoFacturaItem.Exists(x => x.Item.TipoArticulo == "03" && (x.Item.EsServicioDeSalud == true)))
            {
                if (facturaMedioPagos.Count == 1)
                {
                    nt.ResumenFactura.TotalIVADevuelto = fc.ListadoFacturaItem.Where(x => x.Item.TipoArticulo == "03" && (x.Item.EsServicioDeSalud == true)).Sum(y => y.TotalImpuestos.Value);
                }
                else
                {
                    //calculo de proporcional
                    decimal montoMixto = facturaMedioPagos.Where(x => x.IdMedioPago == "02").Sum(y => y.Monto.Value);

                    decimal porProporcional = montoMixto / fc.Total.Value;

                    nt.ResumenFactura.TotalIVADevuelto = fc.ListadoFacturaItem.Where(x => x.Item.TipoArticulo == "03" && (x.Item.EsServicioDeSalud == true)).Sum(y => y.TotalImpuestos.Value) * porProporcional;
                }
            }
            nt.ResumenFactura.TotalIVADevueltoSpecified = nt.ResumenFactura.TotalIVADevuelto != 0;
            nt.ResumenFactura.TotalComprobante -= nt.ResumenFactura.TotalIVADevuelto;



            //Desglose impuesto
            List<FacturaElectronicaV_4_4.NotaCreditoElectronicaResumenFacturaTotalDesgloseImpuesto> TotalDesgloseImpuesto = new List<FacturaElectronicaV_4_4.NotaCreditoElectronicaResumenFacturaTotalDesgloseImpuesto>();

            foreach (FacturaElectronicaV_4_4.NotaCreditoElectronicaLineaDetalle item in nt.DetalleServicio)
            {

                if (item.Impuesto != null)
                {

                    decimal montoExoneracion = 0;
                    foreach (FacturaElectronicaV_4_4.ImpuestoTypeNC item2 in item.Impuesto)
                    {
                        montoExoneracion = item2.Exoneracion != null ? item2.Exoneracion.MontoExoneracion : 0;

                        FacturaElectronicaV_4_4.NotaCreditoElectronicaResumenFacturaTotalDesgloseImpuesto resumenImpuesto = new FacturaElectronicaV_4_4.NotaCreditoElectronicaResumenFacturaTotalDesgloseImpuesto();
                        resumenImpuesto.Codigo = item2.Codigo;
                        resumenImpuesto.CodigoTarifaIVA = item2.CodigoTarifaIVA;
                        resumenImpuesto.TotalMontoImpuesto = item2.Monto - montoExoneracion;
                        TotalDesgloseImpuesto.Add(resumenImpuesto);
                    }
                }
            }


            var query2 = TotalDesgloseImpuesto.GroupBy(x => new { x.Codigo, x.CodigoTarifaIVA }).Select(y => new Comun.TotalDesgloseImpuestoNC() { Codigo = y.Key.Codigo, CodigoTarifaIVA = y.Key.CodigoTarifaIVA, lista = y.ToList() });

            List<FacturaElectronicaV_4_4.NotaCreditoElectronicaResumenFacturaTotalDesgloseImpuesto> totalDesglose2 = new List<FacturaElectronicaV_4_4.NotaCreditoElectronicaResumenFacturaTotalDesgloseImpuesto>();

            foreach (var item in query2)
            {
                FacturaElectronicaV_4_4.NotaCreditoElectronicaResumenFacturaTotalDesgloseImpuesto resumenImpuesto = new FacturaElectronicaV_4_4.NotaCreditoElectronicaResumenFacturaTotalDesgloseImpuesto();
                resumenImpuesto.Codigo = item.Codigo;
                resumenImpuesto.CodigoTarifaIVA = item.CodigoTarifaIVA;
                resumenImpuesto.CodigoTarifaIVASpecified = true;
                resumenImpuesto.TotalMontoImpuesto = item.lista.Sum(y => y.TotalMontoImpuesto) < 0 ? 0 : item.lista.Sum(y => y.TotalMontoImpuesto);
                totalDesglose2.Add(resumenImpuesto);
            }

            nt.ResumenFactura.TotalDesgloseImpuesto = totalDesglose2.ToArray();




            //INFORMACION SOBRE EL RECEPTOR
            nt.Otros = new FacturaElectronicaV_4_4.NotaCreditoElectronicaOtros();

            ClienteLogicaNegocio clndato = new ClienteLogicaNegocio();
            BelbeFen.PuntoVenta.Entidades.Cliente clienteReceptor = null;
            if (notaCliente.IdCliente != null)
            {
                clienteReceptor = clndato.Obtener(new BelbeFen.PuntoVenta.Entidades.Cliente()
                {
                    IdCliente = notaCliente.IdCliente,
                });
            }
            else
            {
                clienteReceptor = clndato.Obtener(new BelbeFen.PuntoVenta.Entidades.Cliente()
                {
                    IdCliente = fc.IdCliente,
                }); ;
            }


            if (clienteReceptor != null)
            {
                nt.Receptor = new FacturaElectronicaV_4_4.ReceptorTypeNC();
                nt.Receptor.Nombre = clienteReceptor.Nombre;

                if (clienteReceptor.TipoIdentificacion != "05")
                {
                    nt.Receptor.Identificacion = new FacturaElectronicaV_4_4.IdentificacionTypeNC();
                    nt.Receptor.Identificacion.Numero = clienteReceptor.Identificacion;
                    nt.Receptor.Identificacion.Tipo = (FacturaElectronicaV_4_4.IdentificacionTypeTipoNC)Enum.Parse(typeof(FacturaElectronicaV_4_4.IdentificacionTypeTipoNC), "Item" + clienteReceptor.TipoIdentificacion);
                }
                else
                {
                    nt.Receptor.OtrasSenasExtranjero = clienteReceptor.Identificacion;
                }

                nt.Receptor.NombreComercial = clienteReceptor.Nombre;
                nt.Receptor.CorreoElectronico = clienteReceptor.CorreoElectronico;


                if (fc != null && fc.IdClienteSucursal != null)
                {
                    var clienteSucursalLogica = new LogicaNegocios.Ventas.ClienteSucursalLogicaNegocios();
                    var sucursal = clienteSucursalLogica.Obtener(null, null, fc.IdClienteSucursal).FirstOrDefault();
                    if (sucursal != null)
                    {
                        nt.Receptor.NombreComercial = sucursal.Nombre;
                        nt.Receptor.CorreoElectronico = !string.IsNullOrEmpty(sucursal.CorreoElectronico) ? sucursal.CorreoElectronico : clienteReceptor.CorreoElectronico;
                    }
                }
            }


            //Informacion de referencia
            if (notaCliente.IdFactura != null)
            {
                string informeReferenciaDoc = "";
                string observaciones = "";
                if (fc.TipoComprobanteElectronico == "0" + 1.ToString())
                {
                    informeReferenciaDoc = "01";
                    observaciones = notaCliente.Observaciones;
                }
                else
                {
                    informeReferenciaDoc = "04";
                    observaciones = notaCliente.Observaciones;
                }


                notaCliente.InformacionReferenciaTipoDocumento = string.IsNullOrEmpty(notaCliente.InformacionReferenciaTipoDocumento) ? "01" : notaCliente.InformacionReferenciaTipoDocumento;
                nt.InformacionReferencia = new FacturaElectronicaV_4_4.NotaCreditoElectronicaInformacionReferencia[]{
                    new FacturaElectronicaV_4_4.NotaCreditoElectronicaInformacionReferencia()
                    {
                        TipoDocIR = (FacturaElectronicaV_4_4.TipoDocReferenciaTypeNC)Enum.Parse(typeof(FacturaElectronicaV_4_4.TipoDocReferenciaTypeNC), "Item" + informeReferenciaDoc),
                        Numero = fc.Clave,
                        FechaEmisionIR = fc.FechaRegistro.Value,
                        Codigo = (FacturaElectronicaV_4_4.CodigoReferenciaTypeNC)Enum.Parse(typeof(FacturaElectronicaV_4_4.CodigoReferenciaTypeNC),"Item"+notaCliente.InformacionReferenciaTipoDocumento),
                        CodigoSpecified=true,
                        Razon=string.IsNullOrEmpty(observaciones) ? "Devolución." : observaciones,
                    }
                };
            }

            return nt;
        }
    }
}
