/*
 * Builds, stores and reports electronic receipts, and wraps the data-access layer for the
 * ComprobanteElectronico table. Most public methods create a new ComprobanteElectronicoAccesoDatos
 * per call and return its result unchanged, so no connection or state is kept between calls.
 * RegistrarComprobanteElectronico takes a Factura or its attached customer note. It creates the
 * receipt record with a key and consecutive number and gets an access token. It then inserts the
 * record, sends it through EnviarComprobanteElectrinico, and writes the resulting state back to
 * the Factura or NotaCliente table. CrearXMLFacturaElectronicaV4_2 and
 * CrearDetalleFacturaElectronica turn a stored invoice and its items into the FacturaElectronica
 * object, with header, totals, lines and receiver.
 */
using System;
using System.Collections.Generic;
using BelbeFen.PuntoVenta.AccesoDatos;
using BelbeFen.PuntoVenta.Entidades;
using LogicaNegocios;
using System.Linq;
using System.Globalization;
using FacturaElectronicaV_4_2;

namespace BelbeFen.PuntoVenta.LogicaNegocio

{
    public partial class ComprobanteElectronicoLogicaNegocio
    {

        /// <summary>
        /// Answers from the data layer alone; no extra check is made here, and the same receipt
        /// object can then be passed to Insertar or Modificar.
        /// </summary>
        public bool Existe(ComprobanteElectronico comprobanteElectronico)
        {
            ComprobanteElectronicoAccesoDatos comprobanteElectronicoAccesoDatos = new ComprobanteElectronicoAccesoDatos();
            return comprobanteElectronicoAccesoDatos.Existe(comprobanteElectronico);
        }

        /// <summary>
        /// The returned int comes straight from the data layer's Insertar; the id is not assigned
        /// here, so callers must set IdComprobanteElectronico first, as
        /// RegistrarComprobanteElectronico does.
        /// </summary>
        public int Insertar(ComprobanteElectronico comprobanteElectronico)
        {
            ComprobanteElectronicoAccesoDatos comprobanteElectronicoAccesoDatos = new ComprobanteElectronicoAccesoDatos();
            return comprobanteElectronicoAccesoDatos.Insertar(comprobanteElectronico);
        }

        public int Modificar(ComprobanteElectronico comprobanteElectronico)
        {
            ComprobanteElectronicoAccesoDatos comprobanteElectronicoAccesoDatos = new ComprobanteElectronicoAccesoDatos();
            return comprobanteElectronicoAccesoDatos.Modificar(comprobanteElectronico);
        }

        /// <summary>
        /// Returns whatever selection the data layer makes for upload; ExisteEnDropbox can then be
        /// checked per id before each one is handled.
        /// </summary>
        public List<ComprobanteElectronico> ObtenerComprobantesElectronicosParaSubirDropbox()
        {
            ComprobanteElectronicoAccesoDatos comprobanteElectronicoAccesoDatos = new ComprobanteElectronicoAccesoDatos();
            return comprobanteElectronicoAccesoDatos.ObtenerComprobantesElectronicosParaSubirDropbox();
        }

        public bool ExisteEnDropbox(int idComprobanteElectronico)
        {
            ComprobanteElectronicoAccesoDatos comprobanteElectronicoAccesoDatos = new ComprobanteElectronicoAccesoDatos();
            return comprobanteElectronicoAccesoDatos.ExisteEnDropbox(idComprobanteElectronico);
        }

        /// <summary>
        /// Separate from Modificar so the stored XML can be rewritten on its own, through the data
        /// layer's ModificarXML.
        /// </summary>
        public int ModificarXML(ComprobanteElectronico comprobanteElectronico)
        {
            ComprobanteElectronicoAccesoDatos comprobanteElectronicoAccesoDatos = new ComprobanteElectronicoAccesoDatos();
            return comprobanteElectronicoAccesoDatos.ModificarXML(comprobanteElectronico);
        }

        public int Eliminar(ComprobanteElectronico comprobanteElectronico)
        {
            ComprobanteElectronicoAccesoDatos comprobanteElectronicoAccesoDatos = new ComprobanteElectronicoAccesoDatos();
            return comprobanteElectronicoAccesoDatos.Eliminar(comprobanteElectronico);
        }

        public ComprobanteElectronico Obtener(ComprobanteElectronico comprobanteElectronico)
        {
            ComprobanteElectronicoAccesoDatos comprobanteElectronicoAccesoDatos = new ComprobanteElectronicoAccesoDatos();
            return comprobanteElectronicoAccesoDatos.Obtener(comprobanteElectronico);
        }

        public List<ComprobanteElectronico> ObtenerTodos()
        {
            ComprobanteElectronicoAccesoDatos comprobanteElectronicoAccesoDatos = new ComprobanteElectronicoAccesoDatos();
            return comprobanteElectronicoAccesoDatos.ObtenerTodos();
        }

        public List<ComprobanteElectronico> Consultar(ComprobanteElectronico comprobanteElectronico)
        {
            ComprobanteElectronicoAccesoDatos comprobanteElectronicoAccesoDatos = new ComprobanteElectronicoAccesoDatos();
            return comprobanteElectronicoAccesoDatos.Consultar(comprobanteElectronico);
        }

        /// <summary>
        /// ConsultarPorIds and ConsultarPorIds3Meses take the same filter object; they differ only
        /// in which data-layer query runs, and both return its list unchanged.
        /// </summary>
        public List<ComprobanteElectronico> ConsultarPorIds(ComprobanteElectronico comprobanteElectronico)
        {
            ComprobanteElectronicoAccesoDatos comprobanteElectronicoAccesoDatos = new ComprobanteElectronicoAccesoDatos();
            return comprobanteElectronicoAccesoDatos.ConsultarPorIds(comprobanteElectronico);
        }

        public List<ComprobanteElectronico> ConsultarPorIds3Meses(ComprobanteElectronico comprobanteElectronico)
        {
            ComprobanteElectronicoAccesoDatos comprobanteElectronicoAccesoDatos = new ComprobanteElectronicoAccesoDatos();
            return comprobanteElectronicoAccesoDatos.ConsultarPorIds3Meses(comprobanteElectronico);
        }

        /// <summary>
        /// The top string is passed through untouched to the data layer, so any format it needs is
        /// decided there.
        /// </summary>
        public List<ComprobanteElectronico> ConsultarConDetalle(ComprobanteElectronico comprobanteElectronico, string top)
        {
            ComprobanteElectronicoAccesoDatos comprobanteElectronicoAccesoDatos = new ComprobanteElectronicoAccesoDatos();
            return comprobanteElectronicoAccesoDatos.ConsultarConDetalle(comprobanteElectronico, top);
        }

        /// <summary>
        /// Same as ConsultarConDetalle but also forwards the two date bounds exactly as given, with
        /// no reordering or time trimming.
        /// </summary>
        public List<ComprobanteElectronico> ConsultarConDetallePorFechas(ComprobanteElectronico comprobanteElectronico, string top, DateTime fechaInicio, DateTime fechaFinal)
        {
            ComprobanteElectronicoAccesoDatos comprobanteElectronicoAccesoDatos = new ComprobanteElectronicoAccesoDatos();
            return comprobanteElectronicoAccesoDatos.ConsultarConDetallePorFechas(comprobanteElectronico, top, fechaInicio, fechaFinal);
        }

        /// <summary>
        /// tipoComprobante is a string here, unlike the int taken by
        /// RegistrarComprobanteElectronico, so callers must pass the two-digit form such as "01".
        /// </summary>
        public ComprobanteElectronico ObtenerPorIdEmitio(string tipoComprobante, string idEmitio)
        {
            ComprobanteElectronicoAccesoDatos comprobanteElectronicoAccesoDatos = new ComprobanteElectronicoAccesoDatos();
            return comprobanteElectronicoAccesoDatos.ObtenerPorIdEmitio(tipoComprobante, idEmitio);
        }
        /// <summary>
        /// Public name differs from the data-layer method it calls, ObtenerPorId; both take the
        /// integer key.
        /// </summary>
        public ComprobanteElectronico ConsultarPorId(int idComprobanteElectronico)
        {
            ComprobanteElectronicoAccesoDatos comprobanteElectronicoAccesoDatos = new ComprobanteElectronicoAccesoDatos();
            return comprobanteElectronicoAccesoDatos.ObtenerPorId(idComprobanteElectronico);
        }

        public ComprobanteElectronico RegistrarComprobanteElectronico(Factura factura, string numeroConsecutivo, int tipoComprobante)
        {
            EmisorFacturaElectronicaLogicaNegocio emisorFacturaElectronicaLogicaNegocio = new EmisorFacturaElectronicaLogicaNegocio();
            // The emitter is always read as row 1; its Identificacion feeds the key and its
            // UsuarioATV and Contrasenna feed the token request, so a missing row makes these
            // later reads fail.
            EmisorFacturaElectronica emisorFacturaElectronica = emisorFacturaElectronicaLogicaNegocio.Obtener(new EmisorFacturaElectronica() { IdEmisorFacturaElectronica = 1 });
            UtilidadesLogicaNegocios utilidadesLogicaNegocios = new UtilidadesLogicaNegocios();

            ComprobanteElectronicoLogicaNegocio cel = new ComprobanteElectronicoLogicaNegocio();
            ComprobanteElectronico ce = new ComprobanteElectronico();
            // The new id is taken from UtilidadesLogicaNegocios.ObtenerValorMaximo over
            // IdComprobanteElectronico with the condition "1=1", that is, across the whole table.
            ce.IdComprobanteElectronico = utilidadesLogicaNegocios.ObtenerValorMaximo("ComprobanteElectronico", "IdComprobanteElectronico", "1=1");
            // The "00" format pads the type to two digits, e.g. 1 becomes "01" and 3 becomes "03",
            // which is what the string comparisons below and later in the method expect.
            ce.TipoComprobante = tipoComprobante.ToString("00");
            // Types "01" and "04" take their source id and date from the Factura, and "03" takes
            // them from factura.notaCliente; any other type sets neither IdEmitio nor Fecha.
            if (ce.TipoComprobante == "01" || ce.TipoComprobante == "04")
            {
                ce.IdEmitio = factura.IdFactura.ToString();
                // FechaRegistro.Value throws if the invoice has no registration date, before
                // anything is stored.
                ce.Fecha = factura.FechaRegistro.Value;
            }
            else if (ce.TipoComprobante == "03")
            {
                ce.IdEmitio = factura.notaCliente.IdNotaCliente.ToString();
                ce.Fecha = factura.notaCliente.FechaRegistro;
            }
            ce.Estado = "01";
            // The key is built from the consecutive number, the receipt date chosen above and the
            // emitter's identification, so Fecha must be set before this line.
            ce.Clave = utilidadesLogicaNegocios.ClaveCE(numeroConsecutivo, ce.Fecha.Value, emisorFacturaElectronica.Identificacion);
            ce.NumeroConsecutivo = numeroConsecutivo;

            TokenHacienda token = new TokenHacienda();
            // Trim removes padding from the stored credentials before the token request; the token
            // is read back from the accessToken property afterwards.
            token.GetTokenHacienda(emisorFacturaElectronica.UsuarioATV.Trim(), emisorFacturaElectronica.Contrasenna.Trim());
            string access_token = token.accessToken;

            // A receipt row is only inserted when a token was obtained; without one, nothing is
            // inserted and the method ends in an exception.
            if (!string.IsNullOrEmpty(access_token))
            {
                // Inserting before sending means the record already exists in the table even if
                // the send step below throws.
                cel.Insertar(ce);
                // The object returned by the send step replaces ce, so the Estado checked below
                // and the object returned to the caller are the ones it produced.
                ce = EnviarComprobanteElectrinico(ce, access_token);

                if (ce.TipoComprobante == "01" || ce.TipoComprobante == "04")
                {
                    // When the send step leaves Estado "03", the invoice is marked EstadoHacienda
                    // '05'; any other Estado marks it '03' and also stores the consecutive number
                    // and key. Both paths clear PedienteEnviarHacienda.
                    if (ce.Estado == "03")
                        utilidadesLogicaNegocios.ActualizarCampo("Factura", "EstadoHacienda = '05', PedienteEnviarHacienda= 0", "IdFactura = " + factura.IdFactura.ToString());
                    else
                    {
                        utilidadesLogicaNegocios.ActualizarCampo("Factura", "EstadoHacienda = '03', PedienteEnviarHacienda= 0", "IdFactura = " + factura.IdFactura.ToString());
                        // The number and key are stored only on the non-"03" path, so an invoice
                        // on the '05' path keeps whatever values it had.
                        utilidadesLogicaNegocios.ActualizarCampo("Factura", "NumeroComprobanteElectronico = '" + numeroConsecutivo + "', Clave = '" + ce.Clave + "'", "IdFactura = " + factura.IdFactura.ToString());
                    }
                }
                else if (ce.TipoComprobante == "03")
                {
                    // Mirrors the invoice branch, but updates the NotaCliente row identified by
                    // factura.notaCliente.IdNotaCliente.
                    if (ce.Estado == "03")
                        utilidadesLogicaNegocios.ActualizarCampo("NotaCliente", "EstadoHacienda = '05', PedienteEnviarHacienda= 0", "IdNotaCliente = " + factura.notaCliente.IdNotaCliente.ToString());
                    else
                    {
                        utilidadesLogicaNegocios.ActualizarCampo("NotaCliente", "EstadoHacienda = '03', PedienteEnviarHacienda= 0", "IdNotaCliente = " + factura.notaCliente.IdNotaCliente.ToString());
                        utilidadesLogicaNegocios.ActualizarCampo("NotaCliente", "NumeroComprobanteElectronico = '" + numeroConsecutivo + "', Clave = '" + ce.Clave + "'", "IdNotaCliente = " + factura.notaCliente.IdNotaCliente.ToString());
                    }
                }
                // The token is passed to HaciendaCRI_Desconectar only after both the send and the
                // local table updates have run.
                HaciendaCRI_Desconectar(access_token);
            }
            else
            {
                // Without a token the source row is marked EstadoHacienda '02' with
                // PedienteEnviarHacienda = 1, flagging it to be sent again; types other than "03"
                // update the Factura table.
                if (ce.TipoComprobante == "03")
                    utilidadesLogicaNegocios.ActualizarCampo("NotaCliente", "EstadoHacienda = '02', PedienteEnviarHacienda= 1", "IdNotaCliente = " + factura.notaCliente.IdNotaCliente.ToString());
                else
                    utilidadesLogicaNegocios.ActualizarCampo("Factura", "EstadoHacienda = '02', PedienteEnviarHacienda= 1", "IdFactura = " + factura.IdFactura.ToString());
                // The exception is thrown after the pending flag is written, so callers see the
                // failure but the row is already flagged for a retry.
                throw new Exception("Token invalido");
            }

            return ce;
        }

        /// <summary>
        /// Rebuilds the invoice from the database using IdEmitio as IdFactura, so it only applies
        /// to receipts whose IdEmitio holds an invoice id.
        /// </summary>
        private FacturaElectronica CrearXMLFacturaElectronicaV4_2(ComprobanteElectronico comprobanteElectronico)
        {
            FacturaLogicaNegocio facturaLogicaNegocio = new FacturaLogicaNegocio();

            Factura factura = facturaLogicaNegocio.ObtenerFacturaConDetalle(new Factura() { IdFactura = Convert.ToInt32(comprobanteElectronico.IdEmitio) });

            FacturaItemLogicaNegocio facturaItemLogicaNegocio = new FacturaItemLogicaNegocio();
            List<FacturaItem> listaFacturaItems = new List<FacturaItem>();
            listaFacturaItems = facturaItemLogicaNegocio.ConsultarConDetalle(new FacturaItem() { IdFactura = factura.IdFactura });
            // Items are reloaded through FacturaItemLogicaNegocio and replace the invoice's list;
            // every total and detail line below reads this list.
            factura.ListadoFacturaItem = listaFacturaItems;

            EmisorFacturaElectronicaLogicaNegocio emisorFacturaElectronicaLogicaNegocio = new EmisorFacturaElectronicaLogicaNegocio();
            EmisorFacturaElectronica emisorFacturaElectronica = emisorFacturaElectronicaLogicaNegocio.Obtener(new EmisorFacturaElectronica() { IdEmisorFacturaElectronica = 1 });

            ParametroLogicaNegocio parametroLogicaNegocio = new ParametroLogicaNegocio();
            parametroLogicaNegocio.ObtenerTodos();

            FacturaElectronica facturaElectronica = new FacturaElectronica();
            facturaElectronica.Clave = comprobanteElectronico.Clave;
            facturaElectronica.NumeroConsecutivo = comprobanteElectronico.NumeroConsecutivo;
            facturaElectronica.FechaEmision = comprobanteElectronico.Fecha.Value;
            facturaElectronica.Emisor = new EmisorType();
            facturaElectronica.Emisor.Nombre = emisorFacturaElectronica.NombreComercial;
            facturaElectronica.Emisor.Identificacion = new IdentificacionType();
            facturaElectronica.Emisor.Identificacion.Numero = emisorFacturaElectronica.Identificacion;
            // Enum values are found by name: a TipoIdentificacion of "01" parses "Item01", and a
            // value with no matching member makes Enum.Parse throw ArgumentException.
            facturaElectronica.Emisor.Identificacion.Tipo = (IdentificacionTypeTipo)Enum.Parse(typeof(IdentificacionTypeTipo), "Item" + emisorFacturaElectronica.TipoIdentificacion);
            facturaElectronica.Emisor.NombreComercial = emisorFacturaElectronica.NombreComercial;
            facturaElectronica.Emisor.Ubicacion = new UbicacionType();
            facturaElectronica.Emisor.Ubicacion.Provincia = emisorFacturaElectronica.IdProvincia.ToString();
            // Province is written as plain digits while canton and district are padded, e.g.
            // province 1, canton 5, district 12 give "1", "05", "12"; IdCanton and IdDistrito must
            // not be null.
            facturaElectronica.Emisor.Ubicacion.Canton = emisorFacturaElectronica.IdCanton.Value.ToString("00");
            facturaElectronica.Emisor.Ubicacion.Distrito = emisorFacturaElectronica.IdDistrito.Value.ToString("00");
            facturaElectronica.Emisor.Ubicacion.Barrio = "01";
            facturaElectronica.Emisor.Ubicacion.OtrasSenas = emisorFacturaElectronica.OtrasSennas;
            facturaElectronica.Emisor.Telefono = new TelefonoType();
            facturaElectronica.Emisor.Telefono.CodigoPais = "506";
            facturaElectronica.Emisor.Telefono.NumTelefono = emisorFacturaElectronica.Telefono.ToString();
            facturaElectronica.Emisor.CorreoElectronico = emisorFacturaElectronica.CorreoElectronico;
            facturaElectronica.CondicionVenta = (FacturaElectronicaCondicionVenta)Enum.Parse(typeof(FacturaElectronicaCondicionVenta), "Item" + factura.ModoPago);
            // Payment mode "01" gets a credit term of "0"; every other mode gets "30".
            facturaElectronica.PlazoCredito = factura.ModoPago == "01" ? "0" : "30";

            // For a mode other than "01", a single Item99 payment method is sent; for "01", one
            // entry is added per stored FacturaMedioPago, parsed from "Item" plus its IdMedioPago.
            if (factura.ModoPago != "01")
                facturaElectronica.MedioPago = new FacturaElectronicaMedioPago[] { (FacturaElectronicaMedioPago)Enum.Parse(typeof(FacturaElectronicaMedioPago), "Item99") };
            else
            {
                FacturaMedioPagoLogicaNegocio facturaMedioPagoLogicaNegocio = new FacturaMedioPagoLogicaNegocio();
                List<FacturaMedioPago> listadoFacturaMedioPago = facturaMedioPagoLogicaNegocio.Consultar(new FacturaMedioPago() { IdFactura = factura.IdFactura });
                List<FacturaElectronicaMedioPago> facturaElectronicaMedioPago = new List<FacturaElectronicaMedioPago>();
                foreach (FacturaMedioPago item in listadoFacturaMedioPago)
                {
                    facturaElectronicaMedioPago.Add((FacturaElectronicaMedioPago)Enum.Parse(typeof(FacturaElectronicaMedioPago), "Item" + item.IdMedioPago));
                }
                facturaElectronica.MedioPago = facturaElectronicaMedioPago.ToArray();
            }
            // Runs on the invoice before the sums below, which read SubTotal, PrecioSinImpuesto,
            // Cantidad, DescuentoMonto and TotalImpuestos from the same item list.
            facturaLogicaNegocio.CarcularMontosFacturaEnviarHacienda(factura);
            // Items with TipoArticulo "03" count as services, and their amount is SubTotal. Items
            // with "01" or an empty type count as goods, and their amount is PrecioSinImpuesto
            // times Cantidad. An item with any other type counts toward neither group.
            List<FacturaItem> listadoFacturaItemsServicio = factura.ListadoFacturaItem.Where(x => x.Item.TipoArticulo == "03").ToList();
            // Sum over nullable decimals skips nulls and returns 0 for an empty list, so .Value
            // yields 0 rather than throwing when no item falls in a group.
            decimal TotalServGravados = listadoFacturaItemsServicio.Where(x => x.ImpuestoPorcentaje != 0).Sum(y => y.SubTotal).Value;
            decimal TotalServExentos = listadoFacturaItemsServicio.Where(x => x.ImpuestoPorcentaje == 0).Sum(y => y.SubTotal).Value;
            List<FacturaItem> listadoFacturaItemsMercancia = factura.ListadoFacturaItem.Where(x => x.Item.TipoArticulo == "01" || string.IsNullOrEmpty(x.Item.TipoArticulo)).ToList();
            decimal TotalMercanciasGravadas = listadoFacturaItemsMercancia.Where(x => x.ImpuestoPorcentaje != 0).Sum(y => y.PrecioSinImpuesto * y.Cantidad).Value;
            decimal TotalMercanciasExentas = listadoFacturaItemsMercancia.Where(x => x.ImpuestoPorcentaje == 0).Sum(y => y.PrecioSinImpuesto * y.Cantidad).Value;
            // Example with goods only, 2 taxed units at 100 and 1 exempt unit at 50, discounts of
            // 10 and tax of 26: TotalVenta is 250, TotalVentaNeta is 240 and TotalComprobante is
            // 266.
            decimal TotalVenta = TotalServGravados + TotalServExentos + TotalMercanciasGravadas + TotalMercanciasExentas;
            // Discounts and taxes are summed over every item, including any that fell outside both
            // groups above.
            decimal TotalDescuentos = factura.ListadoFacturaItem.Sum(y => y.DescuentoMonto).Value;
            decimal TotalVentaNeta = TotalVenta - TotalDescuentos;
            decimal TotalImpuesto = factura.ListadoFacturaItem.Sum(y => y.TotalImpuestos).Value;
            decimal TotalComprobante = TotalVentaNeta + TotalImpuesto;
            facturaElectronica.DetalleServicio = CrearDetalleFacturaElectronica(factura.ListadoFacturaItem).ToArray();
            facturaElectronica.ResumenFactura = new FacturaElectronicaResumenFactura();
            // Currency "02" is sent as USD with TipoCambioCompra as the rate, e.g. 540.25 becomes
            // "540.25000". Any other value, including null or empty, is sent as CRC.
            if (!string.IsNullOrEmpty(factura.Moneda) && factura.Moneda == "02")
            {
                facturaElectronica.ResumenFactura.CodigoMoneda = (FacturaElectronicaResumenFacturaCodigoMoneda)Enum.Parse(typeof(FacturaElectronicaResumenFacturaCodigoMoneda), "USD");
                facturaElectronica.ResumenFactura.CodigoMonedaSpecified = true;
                facturaElectronica.ResumenFactura.TipoCambio = factura.TipoCambioCompra.Value.ToString("#.00000", CultureInfo.InvariantCulture);
                facturaElectronica.ResumenFactura.TipoCambioSpecified = true;
            }
            else
            {
                facturaElectronica.ResumenFactura.CodigoMoneda = (FacturaElectronicaResumenFacturaCodigoMoneda)Enum.Parse(typeof(FacturaElectronicaResumenFacturaCodigoMoneda), "CRC");
                facturaElectronica.ResumenFactura.CodigoMonedaSpecified = true;
                facturaElectronica.ResumenFactura.TipoCambio = "0";
                // With TipoCambioSpecified false, XmlSerializer leaves out the "0" rate, so a CRC
                // invoice has no exchange-rate element.
                facturaElectronica.ResumenFactura.TipoCambioSpecified = false;
            }
            // With the "#.00000" format and invariant culture, 1234.5 becomes "1234.50000"; the
            // '#' before the point drops a zero integer part, so 0.5 becomes ".50000".
            facturaElectronica.ResumenFactura.TotalServGravados = TotalServGravados.ToString("#.00000", CultureInfo.InvariantCulture);
            // Each Specified flag is false when its total is zero, so XmlSerializer omits that
            // element. TotalVenta, TotalVentaNeta and TotalComprobante have no flag set here and
            // are always written.
            facturaElectronica.ResumenFactura.TotalServGravadosSpecified = TotalServGravados == 0 ? false : true;
            facturaElectronica.ResumenFactura.TotalServExentos = TotalServExentos.ToString("#.00000", CultureInfo.InvariantCulture);
            facturaElectronica.ResumenFactura.TotalServExentosSpecified = TotalServExentos == 0 ? false : true;
            facturaElectronica.ResumenFactura.TotalMercanciasGravadas = TotalMercanciasGravadas.ToString("#.00000", CultureInfo.InvariantCulture);
            facturaElectronica.ResumenFactura.TotalMercanciasGravadasSpecified = TotalMercanciasGravadas == 0 ? false : true;
            facturaElectronica.ResumenFactura.TotalMercanciasExentas = TotalMercanciasExentas.ToString("#.00000", CultureInfo.InvariantCulture);
            facturaElectronica.ResumenFactura.TotalMercanciasExentasSpecified = TotalMercanciasExentas == 0 ? false : true;
            // The taxed and exempt totals are the sums of the service and goods totals above, e.g.
            // 0 taxed services plus 200 taxed goods gives "200.00000".
            facturaElectronica.ResumenFactura.TotalGravado = (TotalServGravados + TotalMercanciasGravadas).ToString("#.00000", CultureInfo.InvariantCulture);
            facturaElectronica.ResumenFactura.TotalGravadoSpecified = (TotalServGravados + TotalMercanciasGravadas) == 0 ? false : true;
            facturaElectronica.ResumenFactura.TotalExento = (TotalServExentos + TotalMercanciasExentas).ToString("#.00000", CultureInfo.InvariantCulture);
            facturaElectronica.ResumenFactura.TotalExentoSpecified = (TotalServExentos + TotalMercanciasExentas) == 0 ? false : true;
            facturaElectronica.ResumenFactura.TotalVenta = TotalVenta.ToString("#.00000", CultureInfo.InvariantCulture);
            facturaElectronica.ResumenFactura.TotalDescuentos = TotalDescuentos.ToString("#.00000", CultureInfo.InvariantCulture);
            facturaElectronica.ResumenFactura.TotalDescuentosSpecified = TotalDescuentos == 0 ? false : true;
            facturaElectronica.ResumenFactura.TotalVentaNeta = TotalVentaNeta.ToString("#.00000", CultureInfo.InvariantCulture);
            facturaElectronica.ResumenFactura.TotalImpuesto = TotalImpuesto.ToString("#.00000", CultureInfo.InvariantCulture);
            facturaElectronica.ResumenFactura.TotalImpuestoSpecified = TotalImpuesto == 0 ? false : true;
            facturaElectronica.ResumenFactura.TotalComprobante = TotalComprobante.ToString("#.00000", CultureInfo.InvariantCulture);
            facturaElectronica.Normativa = new FacturaElectronicaNormativa();
            facturaElectronica.Normativa.NumeroResolucion = "DGT-R-48-2016";
            facturaElectronica.Normativa.FechaResolucion = "07-10-2016 08:00:00";

            // Otros is set to an empty object with no fields filled.
            facturaElectronica.Otros = new FacturaElectronicaOtros();

            ClienteLogicaNegocio clienteLogicaNegocio = new ClienteLogicaNegocio();
            Cliente cliente = clienteLogicaNegocio.Obtener(new Cliente() { IdCliente = factura.IdCliente });
            // The receiver is only added when the customer row is found; with no customer the
            // document has no Receptor.
            if (cliente != null)
            {
                facturaElectronica.Receptor = new ReceptorType();
                facturaElectronica.Receptor.Nombre = cliente.Nombre;
                // Customers of type "05" put their number in IdentificacionExtranjero and get no
                // typed Identificacion. Every other type parses "Item" plus its code, which must
                // match an IdentificacionTypeTipo member.
                if (cliente.TipoIdentificacion != "05")
                {
                    facturaElectronica.Receptor.Identificacion = new IdentificacionType();
                    facturaElectronica.Receptor.Identificacion.Numero = cliente.Identificacion;
                    facturaElectronica.Receptor.Identificacion.Tipo = (IdentificacionTypeTipo)Enum.Parse(typeof(IdentificacionTypeTipo), "Item" + cliente.TipoIdentificacion);
                }
                else
                {
                    facturaElectronica.Receptor.IdentificacionExtranjero = cliente.Identificacion;
                }
                facturaElectronica.Receptor.NombreComercial = cliente.Nombre;
                facturaElectronica.Receptor.CorreoElectronico = cliente.CorreoElectronico;
            }

            return facturaElectronica;
        }
        
        /// <summary>
        /// Builds one detail line per item in list order, numbering from 1, so the line numbers
        /// match the item order used for the totals.
        /// </summary>
        private List<FacturaElectronicaLineaDetalle> CrearDetalleFacturaElectronica(List<FacturaItem> listaFacturaItems)
        {
            List<FacturaElectronicaLineaDetalle> listDetalles = new List<FacturaElectronicaLineaDetalle>();
            int i = 1;

            foreach (var item in listaFacturaItems)
            {
                FacturaElectronicaLineaDetalle linea = new FacturaElectronicaLineaDetalle();
                linea.NumeroLinea = i.ToString();
                // The code prefers Item.Codigo and falls back to CodigoBarras when Codigo is null
                // or empty. A null result becomes "", and anything longer than 20 characters keeps
                // its first 20, e.g. a 25-character barcode loses its last 5.
                string cod = string.IsNullOrEmpty(item.Item.Codigo) ? item.Item.CodigoBarras : item.Item.Codigo;
                if (cod == null)
                    cod = "";
                else
                    cod = cod.Length > 20 ? cod.Substring(0, 20) : cod;
                // An empty article type is treated as "01", the same rule the goods total uses,
                // and becomes the code type through "Item" plus the type.
                string tipo = string.IsNullOrEmpty(item.Item.TipoArticulo) ? "01" : item.Item.TipoArticulo;
                linea.Codigo = new CodigoType[]
                {
                    new CodigoType() { Tipo = (CodigoTypeTipo) Enum.Parse(typeof(CodigoTypeTipo), "Item" + tipo), Codigo = cod },
                };
                // Example: 3 units at 10 give montoTotal 30; a discount of 5 gives subTotal 25;
                // tax of 3.25 gives montoTotalLinea 28.25. Cantidad, PrecioSinImpuesto,
                // DescuentoMonto and TotalImpuestos must all be non-null here.
                decimal montoTotal = (item.Cantidad * item.PrecioSinImpuesto).Value;
                decimal subTotal = montoTotal - item.DescuentoMonto.Value;
                decimal montoTotalLinea = subTotal + item.TotalImpuestos.Value;
                // Without a unit, "Unid" is used. Any unit must match a UnidadMedidaType member
                // name exactly, or Enum.Parse throws and no lines are returned.
                string unidadMedida = string.IsNullOrEmpty(item.Item.UnidadMedida) ? "Unid" : item.Item.UnidadMedida;
                // An item with no name uses the item's Comentario; names of 160 characters or more
                // are cut to their first 160.
                string detalle = string.IsNullOrEmpty(item.Item.Nombre) ? item.Comentario : item.Item.Nombre.Length < 160 ? item.Item.Nombre : item.Item.Nombre.Substring(0, 160);
                string pattern = "[^\\x09\\x0A\\x0D\\x20-\\uD7FF\\uE000-\\uFFFD\\uD800-\\uDFFF]";
                // The pattern removes every character outside tab, line feed, carriage return and
                // the Unicode ranges listed, the characters XML 1.0 text allows, and keeps
                // surrogate code units. A null detail becomes "".
                detalle = System.Text.RegularExpressions.Regex.Replace(detalle ?? "", pattern, "");
                // Quantity uses three decimals, e.g. 2 becomes "2.000"; like the money fields, a
                // value below 1 has no leading zero.
                linea.Cantidad = item.Cantidad.Value.ToString("#.000", CultureInfo.InvariantCulture);
                linea.UnidadMedida = (UnidadMedidaType)Enum.Parse(typeof(UnidadMedidaType), unidadMedida);
                linea.UnidadMedidaComercial = unidadMedida;
                linea.Detalle = detalle;
                linea.PrecioUnitario = item.PrecioSinImpuesto.Value.ToString("#.00000", CultureInfo.InvariantCulture);
                linea.MontoTotal = montoTotal.ToString("#.00000", CultureInfo.InvariantCulture);
                linea.MontoDescuento = item.DescuentoMonto.Value.ToString("#.00000", CultureInfo.InvariantCulture);
                // A zero discount is still formatted but flagged as unspecified, so XmlSerializer
                // leaves the element out.
                linea.MontoDescuentoSpecified = item.DescuentoMonto.Value == 0 ? false : true;
                // Tax lines from DetalleImpuestoFactura are attached only when the item has a
                // non-null, non-zero tax percentage; otherwise Impuesto stays unset.
                if (item.ImpuestoPorcentaje != null && item.ImpuestoPorcentaje != 0)
                {
                    linea.Impuesto = DetalleImpuestoFactura(item).ToArray();
                }
                linea.SubTotal = subTotal.ToString("#.00000", CultureInfo.InvariantCulture);
                linea.MontoTotalLinea = montoTotalLinea.ToString("#.00000", CultureInfo.InvariantCulture);
                // Any positive discount gets a fixed description; zero or negative discounts get
                // an empty string instead of null.
                if(item.DescuentoMonto.Value > 0)
                {
                    linea.NaturalezaDescuento = "Descuento al cliente.";
                }
                else
                {
                    linea.NaturalezaDescuento = "";
                }

                listDetalles.Add(linea);
                i = i + 1;
            }
            return listDetalles;
        }
    }
}
