using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using BelbeFen.PuntoVenta.Entidades;
using AccesoDatos;
using Newtonsoft.Json;  //Para las funciones json
using System.Net.Http;
using System.Net.Http.Headers;
using FacturaElectronicaV_4_4;
using LogicaNegocios;
using System.Transactions;
using BelbeFen.PuntoVenta;

namespace BelbeFen.PuntoVenta.LogicaNegocio
{
    public partial class ComprobanteElectronicoLogicaNegocio
    {
        // Se duplican las comillas simples de los valores que se pegan en sentencias SQL
        private static string EscaparSql(object valor)
        {
            // Null becomes an empty string. Doubling each quote keeps a value such as it's inside
            // a quoted SQL literal as it''s.
            return (Convert.ToString(valor) ?? "").Replace("'", "''");
        }

        // LineaDetalle de Las Facturas Electronicas de compra
        private List<FacturaElectronicaCompraLineaDetalle> CrearDetalleFacturaElectronicaCompraV4_4(List<CompraItem> listaCompraItems)
        {
            // One detail line is built per compra item, numbered from 1 in list order.
            List<FacturaElectronicaCompraLineaDetalle> detalleFacturaCompra = new List<FacturaElectronicaCompraLineaDetalle>();

            int linea = 1;
            foreach (var compraItem in listaCompraItems)
            {
                FacturaElectronicaCompraLineaDetalle linealDetalleFacturaCompra = new FacturaElectronicaCompraLineaDetalle();

                //Número de línea del detalle de la factura, es decir del 1 a la X líneas que tenga el detalle.
                linealDetalleFacturaCompra.NumeroLinea = linea.ToString();

                //Se asignan los códigos comerciales para la línea factura
                ItemLogicaNegocio itemLogicaNegocio = new ItemLogicaNegocio();
                // The item is read again by id for its barcode and medicine fields. It may come
                // back null, so those uses check for it.
                Item item = itemLogicaNegocio.Obtener(new Item { IdItem = compraItem.IdItem });

                string Codigo = item?.CodigoBarras;
                // The barcode is cut to 20 characters. A null barcode, or an item that was not
                // found, gives "N-A", while an empty barcode stays empty.
                Codigo = Codigo == null ? "N-A" : Codigo.Length > 20 ? Codigo.Substring(0, 20) : Codigo;

                linealDetalleFacturaCompra.CodigoComercial = new CodigoTypeFEC[] {
                                                        new CodigoTypeFEC
                                                            {
                                                                Tipo = (CodigoTypeTipoFEC) Enum.Parse(typeof(CodigoTypeTipoFEC), "Item01"),
                                                                Codigo = Codigo
                                                        }
                                                    };


                //Se llena el obj de codigoCabys con los ceros correspondientes
                linealDetalleFacturaCompra.CodigoCABYS = LlenarCodigoCabys((compraItem.Cabys ?? "").Trim());

                //Monto total (cantidad * costo) y subtotal (monto total - descuento) de la línea
                decimal montoTotal = (compraItem.Cantidad * compraItem.CostoSinImpuesto).Value;
                // Cantidad, CostoSinImpuesto and DescuentoMonto must not be null, or .Value
                // throws. For example, 3 × 1250.5 = 3751.5, and a 251.5 discount gives a subtotal
                // of 3500.
                decimal subTotal = Math.Round(montoTotal, 5) - Math.Round(compraItem.DescuentoMonto.Value, 5);

                //Cantidad de mercancías o servicios para un ítem específico.
                linealDetalleFacturaCompra.Cantidad = compraItem.Cantidad.Value;

                //Se asigna el tipo de Medida -> atributo UnidadMedida, para el detalle
                //de la línea -> CompraLineaDetalle
                var unidadMedida = compraItem.Item.TipoArticulo == "03" ? "Sp" : compraItem.Item.TipoArticulo;

                // These rewrites turn stored codes into the spelling of the UnidadMedidaTypeFEC
                // members. Enum.Parse is case-sensitive and throws on an unknown name, and m2 is
                // sent as m.
                unidadMedida = (unidadMedida == "kg") ? "Kg" : unidadMedida;
                unidadMedida = (unidadMedida == "g") ? "G" : unidadMedida;
                unidadMedida = (unidadMedida == "m2") ? "m" : unidadMedida;


                //UnidadMedida de las mercancías o servicios a que hace referencia el detalle.
                linealDetalleFacturaCompra.UnidadMedida = (UnidadMedidaTypeFEC)Enum.Parse(typeof(UnidadMedidaTypeFEC), unidadMedida);

                //Unidad de medida comercial de las mercancías o servicios a que hace 
                //referencia el detalle.
                linealDetalleFacturaCompra.UnidadMedidaComercial = unidadMedida;

                //Detalle del bien o servicio según filosofía del contribuyente
                string Detalle = string.IsNullOrEmpty(compraItem.Item.Nombre) ? compraItem.Comentario : (compraItem.Item.Nombre.Length < 160 ? compraItem.Item.Nombre : compraItem.Item.Nombre.Substring(0, 160));
                // Removes control characters other than tab, LF and CR, plus U+FFFE and U+FFFF.
                // Surrogates are kept so that paired characters survive. The name is cut to 160
                // characters, an empty name falls back to Comentario, and a null value becomes "".
                string pattern = @"[^\x09\x0A\x0D\x20-\uD7FF\uE000-\uFFFD\uD800-\uDFFF]";
                Detalle = Regex.Replace(Detalle ?? "", pattern, "");
                linealDetalleFacturaCompra.Detalle = Detalle;

                //grupo{0-1}, únicamente para medicamentos. 
                //Cuando es requerido y tiene algún elemento de información, todos deben ir sin excepción
                if (DateTime.Now > new DateTime(2024, 12, 31))
                {

                    // Filled only once the current date is past the cut-off checked above. Empty
                    // values leave the fields unset.
                    if (item != null)
                    {
                        if (!String.IsNullOrEmpty(item.FormaFarmaceutica))
                        {
                            linealDetalleFacturaCompra.FormaFarmaceutica = item.FormaFarmaceutica;
                        }
                        
                        if (!String.IsNullOrEmpty(item.RegistroMedicamento))
                        {
                            linealDetalleFacturaCompra.RegistroMedicamento = item.RegistroMedicamento;
                        }
                    }

                }


                //Precio unitario del bien o servicio
                linealDetalleFacturaCompra.PrecioUnitario = Math.Round(compraItem.CostoSinImpuesto.Value, 5);

                //Monto total de la línea
                linealDetalleFacturaCompra.MontoTotal = Math.Round(montoTotal, 5);

                // The discount element is added only for a positive discount. A null discount
                // compares false, so no element is added.
                if (compraItem.DescuentoMonto > 0)
                {

                    linealDetalleFacturaCompra.Descuento = new DescuentoTypeFEC[] { 
                                                        new DescuentoTypeFEC
                                                            {
                                                                MontoDescuento = Math.Round(compraItem.DescuentoMonto.Value, 5),                                                                
                                                                CodigoDescuento = (CodigoDescuentoTypeFEC) Enum.Parse(typeof(CodigoDescuentoTypeFEC), "Item06"),
                                                                NaturalezaDescuento = "Descuento al cliente."
                                                            } 
                                                    };
                }

                //Impuesto asociado a la línea
                linealDetalleFacturaCompra.Impuesto = DetalleImpuestoFacturaElectronicaCompraV4_4(compraItem).ToArray();

                //Monto Total Impuesto Asumido por el emisor por concepto de la
                //línea; -  ImpuestoAsumidoEmisor
                decimal impuestoAsumidoxLinea = 0;
                // Starts as the sum of the line's tax amounts. The tax builder always returns
                // exactly one entry.
                foreach (var item3 in linealDetalleFacturaCompra.Impuesto)
                {
                    impuestoAsumidoxLinea += item3.Monto;
                }

                //Monto Total de impuesto neto de la línea; - ImpuestoNeto
                if (compraItem.ExoneracionPorcentaje > 0)
                {
                    // With any exemption, the net tax replaces the summed taxes: 100% gives 0, and
                    // otherwise ImpuestoMonto is used.
                    if (compraItem.ExoneracionPorcentaje == 100)
                    {
                        linealDetalleFacturaCompra.ImpuestoNeto = 0;
                    }
                    else
                    {
                        // The cast throws if ImpuestoMonto is null.
                        linealDetalleFacturaCompra.ImpuestoNeto = Math.Round((decimal)(compraItem.ImpuestoMonto - (0)), 5); //compraItem.Exento que no exitia
                    }
                    // From here on this holds the net tax, so MontoTotalLinea uses the net.
                    impuestoAsumidoxLinea = linealDetalleFacturaCompra.ImpuestoNeto;
                }
                else
                {
                    linealDetalleFacturaCompra.ImpuestoNeto = impuestoAsumidoxLinea;
                }

                //Monto por concepto de subtotal, es decir el Subtotal es igual a 
                //(PrecioUnitario*cantidad) – descuentoValorTotal, el cual 
                //descuentoValorTotal es la sumatoria de todos los conceptos de todos 
                //los decuentos para un mismo número de Línea
                linealDetalleFacturaCompra.SubTotal = Math.Round(subTotal, 5);

                // The taxable base equals the subtotal after discount.
                linealDetalleFacturaCompra.BaseImponible = linealDetalleFacturaCompra.SubTotal;
                // For example, a subtotal of 3500 plus a net tax of 455 gives 3955.
                linealDetalleFacturaCompra.MontoTotalLinea = Math.Round(linealDetalleFacturaCompra.SubTotal + impuestoAsumidoxLinea, 5);

                detalleFacturaCompra.Add(linealDetalleFacturaCompra);
                linea++;
            }

            return detalleFacturaCompra;
        }

        // Se verifica la situación de las Líneas en lo que respecta a impuestos. 
        private List<ImpuestoTypeFEC> DetalleImpuestoFacturaElectronicaCompraV4_4(CompraItem facturaItem)
        {

            // This is always 0 here, so Monto is just ImpuestoMonto rounded to 5 places.
            decimal ImpuestoAsumidoEmisorEnFabrica;
            ImpuestoAsumidoEmisorEnFabrica = 0;

            List<ImpuestoTypeFEC> impuesto = new List<ImpuestoTypeFEC>();

            // Codigo and CodigoTarifaIVA are parsed from "Item" plus the stored code, so "01"
            // becomes Item01, and a code without a matching member throws ArgumentException. A
            // null ImpuestoPorcentaje gives a Tarifa of 0.
            ImpuestoTypeFEC impuestoDetFactElec = new ImpuestoTypeFEC();

            //---------------------------
            //Hacienda fG
            //---------------------------
            //01 -> Impuesto al valor agregado
            //02 -> Impuesto selectivo de consumo
            //03 -> Impuesto único a los combustibles
            //04 -> Impuesto específico de bebidas alcohólicas
            //05 -> Impuesto específico sobre las bebidas envasadas sin contenido alcohólico y jabones de tocador
            //06 -> Impuesto a los productos de tabaco
            //07 -> IVA (cálculo especial)
            //08 -> IVA Bienes usados (Factor)
            //12 -> Otros específicos
            //99 -> Otros

            //En cuanto a los códigos que van a depender del tipo de impuesto, han sido debidamente anotados por nuestra 
            //administración tributaria y son definidos en la tabla 8 del catálogo, siendo estos los válidos para cuando se 
            //aplique específicamente el Impuesto 01, Impuesto al Valor Agregado.
            //---------------------------

            impuestoDetFactElec.Codigo = (CodigoImpuestoTypeFEC)Enum.Parse(typeof(CodigoImpuestoTypeFEC), "Item" + facturaItem.CodigoImpuesto);

            //Porcentaje de impuesto de la línea. tipo Decimal -> Tarifa
            impuestoDetFactElec.Tarifa = facturaItem.ImpuestoPorcentaje == null ? 0 : facturaItem.ImpuestoPorcentaje.Value;
            // The Specified flags make XmlSerializer write these optional elements.
            impuestoDetFactElec.TarifaSpecified = true;
            //Monto del impuesto del producto o servicio por línea.           
            impuestoDetFactElec.Monto = Math.Round(facturaItem.ImpuestoMonto.Value + ImpuestoAsumidoEmisorEnFabrica, 5);            

            impuestoDetFactElec.CodigoTarifaIVA = (CodigoTarifaIVATypeFEC)Enum.Parse(typeof(CodigoTarifaIVATypeFEC), "Item" + facturaItem.TarifaImpuesto);
            impuestoDetFactElec.CodigoTarifaIVASpecified = true;

            //Se asigna el Impuesto generado
            impuesto.Add(impuestoDetFactElec);
            // The list always holds exactly one tax.
            return impuesto;
        }

        /// <summary>
        /// Saves the confirmation and its detail lines, inserting or updating by clave. When accion
        /// is set, it also creates the comprobante electrónico for the message. All of this runs in
        /// one transaction.
        /// </summary>
        public void RegistraConfirmacionComprobante(string accion, Int32 terminal, ConfirmacionComprobanteElectronico confirmacionComprobanteElectronico)
        {

            EmisorFacturaElectronicaLogicaNegocio emisorFacturaElectronicaLogicaNegocio = new EmisorFacturaElectronicaLogicaNegocio();
            emisorFacturaElectronicaLogicaNegocio.Obtener(new EmisorFacturaElectronica { IdEmisorFacturaElectronica = 1 });
            
            try
            {
                ConfirmacionComprobanteElectronicoDetalleLogicaNegocio confirmacionComprobanteElectronicoDetalleLogicaNegocio = new ConfirmacionComprobanteElectronicoDetalleLogicaNegocio();

                UtilidadesLogicaNegocios utilidadesLogicaNegocios = new UtilidadesLogicaNegocios();

                // One timestamp serves for the registration date, the consecutivo and the
                // comprobante Fecha.
                DateTime fecha = DateTime.Now;
                if (confirmacionComprobanteElectronico.FechaDeRegistro == null)
                {
                    confirmacionComprobanteElectronico.FechaDeRegistro = fecha;
                }

                // Work that enlists in this transaction is committed only when scope.Complete
                // runs. An exception rolls it back.
                using (TransactionScope scope = new TransactionScope())
                {

                    ConfirmacionComprobanteElectronicoLogicaNegocio confirmacionComprobanteElectronicoLogicaNegocio = new ConfirmacionComprobanteElectronicoLogicaNegocio();
                    bool update = false;
                    // The lookup is by clave only, because a null proveedor matches any, so the
                    // same clave from another provider updates that row.
                    ConfirmacionComprobanteElectronico existeComprobanteElectronico = confirmacionComprobanteElectronicoLogicaNegocio.ObtenerPorClaveYProveedor(confirmacionComprobanteElectronico.Clave, null);

                    
                    if (existeComprobanteElectronico != null)
                    {
                        confirmacionComprobanteElectronico.IdConfirmacionComprobanteElectronico = existeComprobanteElectronico.IdConfirmacionComprobanteElectronico;
                        update = true;

                        if (existeComprobanteElectronico.TipoAccion != confirmacionComprobanteElectronico.TipoAccion)
                        {
                            utilidadesLogicaNegocios.ActualizarCampo("ConfirmacionComprobanteElectronico", "TipoAccion = '" + EscaparSql(confirmacionComprobanteElectronico.TipoAccion) + "'", "IdConfirmacionComprobanteElectronico = " + existeComprobanteElectronico.IdConfirmacionComprobanteElectronico);
                        }


                        // Only these fields and TipoAccion are copied onto the existing row.
                        utilidadesLogicaNegocios.ActualizarCampo("ConfirmacionComprobanteElectronico", "TipoConfirmacionComprobanteElectronico = '"
                          + EscaparSql(confirmacionComprobanteElectronico.TipoConfirmacionComprobanteElectronico) + "' , CodigoActividad ='" + EscaparSql(confirmacionComprobanteElectronico.CodigoActividad) + "'",
                        "IdConfirmacionComprobanteElectronico = " + existeComprobanteElectronico.IdConfirmacionComprobanteElectronico);

                        utilidadesLogicaNegocios.ActualizarCampo("ConfirmacionComprobanteElectronico", "CondicionImpuesto = '"
                            + EscaparSql(confirmacionComprobanteElectronico.CondicionImpuesto) + "' , SubTipo = '" + EscaparSql(confirmacionComprobanteElectronico.SubTipo) + "'",
                        "IdConfirmacionComprobanteElectronico = " + existeComprobanteElectronico.IdConfirmacionComprobanteElectronico);




                    }
                    else
                    {

                        confirmacionComprobanteElectronico.IdConfirmacionComprobanteElectronico = (utilidadesLogicaNegocios.ObtenerValorMaximo("ConfirmacionComprobanteElectronico", "IdConfirmacionComprobanteElectronico", "1=1"));
                        // Se crea el registro.
                        confirmacionComprobanteElectronicoLogicaNegocio.Insertar(confirmacionComprobanteElectronico);

                    }

                    // A comprobante is created only for a non-empty accion, and not for messages
                    // of another receiver or ones pending review.
                    if (accion != null && accion != "" && confirmacionComprobanteElectronico.EsDeOtroReceptor != true && confirmacionComprobanteElectronico.PendienteDeRevisar != true)
                    {
                        ComprobanteElectronicoLogicaNegocio comprobanteElectronicoLogicaNegocio = new ComprobanteElectronicoLogicaNegocio();


                        ComprobanteElectronico comprobanteElec = new ComprobanteElectronico();
                        comprobanteElec.IdEmitio = confirmacionComprobanteElectronico.IdConfirmacionComprobanteElectronico.ToString() ?? "";
                        // accion 1 gives tipo 5, 3 gives 7, and any other number gives 6. A
                        // non-numeric accion throws FormatException.
                        int valor = Convert.ToInt32(accion);
                        int tipo = valor == 1 ? 5 : (valor == 3 ? 7 : 6);
                        string con = utilidadesLogicaNegocios.ConsecutivoCE(tipo, terminal, fecha);
                        comprobanteElec.Clave = confirmacionComprobanteElectronico.Clave;
                        comprobanteElec.Fecha = fecha;
                        comprobanteElec.IdComprobanteElectronico = utilidadesLogicaNegocios.ObtenerValorMaximo("ComprobanteElectronico", "IdComprobanteElectronico", "1=1");
                        // Formatted with two digits, so 5 becomes "05".
                        comprobanteElec.TipoComprobante = tipo.ToString("00");
                        comprobanteElec.Estado = "05";
                        comprobanteElec.NumeroConsecutivo = con;
                        // Stored on the confirmation so the update below links the two records.
                        confirmacionComprobanteElectronico.IdComprobanteElectronico = comprobanteElec.IdComprobanteElectronico;
                        this.Insertar(comprobanteElec);

                        // Links the new comprobante and clears PendienteDeRevisar.
                        utilidadesLogicaNegocios.ActualizarCampo("ConfirmacionComprobanteElectronico", "IdComprobanteElectronico = " + confirmacionComprobanteElectronico.IdComprobanteElectronico.ToString() +
                            ", PendienteDeRevisar = 0, CodigoActividad = '" + EscaparSql(confirmacionComprobanteElectronico.CodigoActividad) + "'",
                        "IdConfirmacionComprobanteElectronico = " + confirmacionComprobanteElectronico.IdConfirmacionComprobanteElectronico);
                    }
                    // On insert the detail lines are added. On update the old lines are deleted
                    // first, so the incoming list replaces them.
                    if (!update)
                    {
                        foreach (ConfirmacionComprobanteElectronicoDetalle confirmacionComprobanteElectronicoDetalle in confirmacionComprobanteElectronico.ListaConfirmacionComprobanteElectronicoDetalle)
                        {
                            confirmacionComprobanteElectronicoDetalle.IdConfirmacionComprobanteElectronico = confirmacionComprobanteElectronico.IdConfirmacionComprobanteElectronico;

                            // The detail id is computed only among rows of this confirmation.
                            confirmacionComprobanteElectronicoDetalle.IdConfirmacionComprobanteElectronicoDetalle = (utilidadesLogicaNegocios.ObtenerValorMaximo("ConfirmacionComprobanteElectronicoDetalle", "IdConfirmacionComprobanteElectronicoDetalle", " IdConfirmacionComprobanteElectronico=" + confirmacionComprobanteElectronicoDetalle.IdConfirmacionComprobanteElectronico));
                            confirmacionComprobanteElectronicoDetalleLogicaNegocio.Insertar(confirmacionComprobanteElectronicoDetalle);
                        }
                        // fin del if
                    }
                    else
                    {
                        // se eliminan los detalles que tuviera esa confirmación
                        confirmacionComprobanteElectronicoDetalleLogicaNegocio.EliminarPorConfirmacion((int)confirmacionComprobanteElectronico.IdConfirmacionComprobanteElectronico);

                        foreach (ConfirmacionComprobanteElectronicoDetalle confirmacionComprobanteElectronicoDetalle in confirmacionComprobanteElectronico.ListaConfirmacionComprobanteElectronicoDetalle)
                        {
                            confirmacionComprobanteElectronicoDetalle.IdConfirmacionComprobanteElectronico = confirmacionComprobanteElectronico.IdConfirmacionComprobanteElectronico;
                            confirmacionComprobanteElectronicoDetalle.IdConfirmacionComprobanteElectronicoDetalle = (utilidadesLogicaNegocios.ObtenerValorMaximo("ConfirmacionComprobanteElectronicoDetalle", "IdConfirmacionComprobanteElectronicoDetalle", " IdConfirmacionComprobanteElectronico=" + confirmacionComprobanteElectronicoDetalle.IdConfirmacionComprobanteElectronico));
                            confirmacionComprobanteElectronicoDetalleLogicaNegocio.Insertar(confirmacionComprobanteElectronicoDetalle);

                        }
                        // fin del else

                    }
                    // Without this call, everything above is rolled back when the scope ends.
                    scope.Complete();
                }


            }
            catch (Exception ex)
            {

                throw ex;
            }


        }

        //Compras: Este metodo Funciona para mensaje Receptor V_4.4
        //ENVIO DEL XML A HACIENDA- ConfirmacionComprobanteElectronico
        public void EnviarConfirmacionComprobanteElectronico(ComprobanteElectronico comprobanteElectronico, string accessToken)
        {
            // Builds, signs and posts the receptor message. comprobanteElectronico.IdEmitio must
            // hold the confirmation id. Nothing happens when accessToken is null or empty.
            EmisorFacturaElectronicaLogicaNegocio emisorFacturaElectronicaLogicaNegocio = new EmisorFacturaElectronicaLogicaNegocio();
            emisorFacturaElectronicaLogicaNegocio.Obtener(new EmisorFacturaElectronica { IdEmisorFacturaElectronica = 1 });
            
            try
            {
                //si el token existe lo envia, si no existe no envia nada
                if (accessToken != null && accessToken != "")
                {
                    //creacion del xml
                    System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
                    // DocumentElement is still null, so InsertBefore appends the declaration as
                    // the first node, and the serializer then adds the root after it.
                    System.Xml.XmlDeclaration declaration = xmlDoc.CreateXmlDeclaration("1.0", "UTF-8", null);
                    System.Xml.XmlElement xmlDeclaracion = xmlDoc.DocumentElement;
                    xmlDoc.InsertBefore(declaration, xmlDeclaracion);

                    //Se busca la confirmacion de comprobante electronico
                    //Escritura del contenido del xml
                    ConfirmacionComprobanteElectronicoLogicaNegocio confirmacionComprobanteElectronicoLogicaNegocio = new ConfirmacionComprobanteElectronicoLogicaNegocio();
                    // IdEmitio holds the confirmation id as text, as
                    // RegistraConfirmacionComprobante sets it. A non-numeric value throws.
                    ConfirmacionComprobanteElectronico confirmacionComprobanteElectronico = confirmacionComprobanteElectronicoLogicaNegocio.Obtener(new ConfirmacionComprobanteElectronico { IdConfirmacionComprobanteElectronico = Convert.ToInt32(comprobanteElectronico.IdEmitio) });

                    FacturaElectronicaV_4_2.MensajeReceptor MensajeReceptorxml = new FacturaElectronicaV_4_2.MensajeReceptor();

                    MensajeReceptorxml = CrearEstructuraMensajeReceptor(comprobanteElectronico, confirmacionComprobanteElectronico);

                    // Writing through the navigator appends the serialized message as the document
                    // root.
                    using (System.Xml.XmlWriter writer = xmlDoc.CreateNavigator().AppendChild())
                    {
                        // Creamos un serializador pasandole el tipo
                        System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(FacturaElectronicaV_4_2.MensajeReceptor));
                        // Lo serializamos con el writer de xpathnabigator
                        serializer.Serialize(writer, MensajeReceptorxml);
                    }

                    //firmar el documento xml
                    xmlDoc = FirmarDocuemtoFacturaElectronica(xmlDoc, comprobanteElectronico);
                    //se registra el xml firmado en el comprobante
                    comprobanteElectronico.XML = xmlDoc.InnerXml;
                    //se crea el objeto que se debe de enviar a hacienda
                    string json = string.Empty;
                    // The JSON is built from the signed document, so signing must come first.
                    json = CadenaConfirmarComprobanteReceptor(comprobanteElectronico, xmlDoc, confirmacionComprobanteElectronico);
                    //se vuelve a guardar el xml firmado
                    this.ModificarXML(comprobanteElectronico);

                    HttpClient cliente = Comun.Utilidades.ObtenerHttpClient();
                    System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;
                    //se limpian los headers de las peticiones que se van a realizar
                    cliente.DefaultRequestHeaders.Accept.Clear();
                    //aceptar respuestas tipo json
                    cliente.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    //poner el token en la cabecera del header
                    cliente.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);

                    //enviar el json
                    //validar si es pruebas o produccion

                    ParametroLogicaNegocio parametroLogicaNegocio = new ParametroLogicaNegocio();
                    // Parametro 3 with Valor "1" selects production. A missing parameter or any
                    // other value sends to the sandbox.
                    Parametro servidor = parametroLogicaNegocio.Obtener(new Parametro { IdParametro = 3 });
                    string url = "";
                    if (servidor != null && servidor.Valor == "1")
                    {
                        url = "https://api.comprobanteselectronicos.go.cr/recepcion/v1/recepcion/";

                    }
                    else
                    {
                        url = "https://api-sandbox.comprobanteselectronicos.go.cr/recepcion/v1/recepcion/";
                    }
                    // task.Result blocks until the response arrives. A network failure surfaces as
                    // AggregateException, while HTTP errors are handled below.
                    var task = cliente.PostAsync(url, new StringContent(json, Encoding.UTF8, "application/json"));
                    //obtener la respuesta del web service
                    UtilidadesLogicaNegocios utilidadLogicaNegocio = new UtilidadesLogicaNegocios();
                    if (!task.Result.IsSuccessStatusCode)
                    {
                        // If X-Error-Cause cannot be read, the exception is ignored and cabeza2
                        // stays empty.
                        string cabeza = task.Result.ReasonPhrase;
                        string cabeza2 = "";

                        try
                        {
                            cabeza2 = cabeza + ((string[])task.Result.Headers.GetValues("X-Error-Cause"))[0];
                        }
                        catch (Exception)
                        {
                        }

                        // A duplicate submission still sets Estado to '01' before it is reported.
                        if (cabeza2.Contains("ya fue recibido anteriormente"))
                        {
                            utilidadLogicaNegocio.ActualizarCampo("ComprobanteElectronico", "Estado = '01'",
                               "IdComprobanteElectronico = " + comprobanteElectronico.IdComprobanteElectronico.ToString());

                            throw new Exception("ya fue recibido anteriormente");
                        }

                        // Gateway, server, authorization, timeout and availability reasons all
                        // give the same retry-later message. cabeza2 starts with cabeza, so the
                        // cabeza checks only matter when cabeza2 is empty.
                        if (cabeza2.Contains("Bad Gateway")
                                || cabeza.Contains("Bad Gateway")
                                || cabeza2.Contains("Internal Server Error")
                                || cabeza.Contains("Internal Server Error")
                                || cabeza.Contains("Forbidden")
                                || cabeza.Contains("Unauthorized")
                                || cabeza2.Contains("Unauthorized")
                                || cabeza.Contains("Time-out")
                                || cabeza2.Contains("Time-out")
                                || cabeza.Contains("Origin Error")
                                || cabeza2.Contains("Origin Error")
                                || cabeza.Contains("Server Unavailable")
                                || cabeza2.Contains("Server Unavailable")
                                || cabeza.Contains("Unavailable")
                                || cabeza2.Contains("Unavailable")
                                || cabeza.Contains("Service Unavailable"))
                        {
                            throw new Exception("Hacienda no responde, intente subir el comprobante en otro momento.");
                        }

                        // Any other failure carries the reason and the cause, which is empty when
                        // the header was missing.
                        throw new Exception("Hacienda no responde," + cabeza2);
                    }

                    // Estado is written first. A failure while reading Location, saving it or
                    // querying the state is ignored, and that update stays.
                    try
                    {

                        utilidadLogicaNegocio.ActualizarCampo("ComprobanteElectronico", "Estado = '01'",
                            "IdComprobanteElectronico = " + comprobanteElectronico.IdComprobanteElectronico.ToString());

                        // Location is the URL for querying the state. It is saved in urlReceptor
                        // before the query.
                        string url1 = task.Result.Headers.GetValues("Location").ElementAt(0);

                        utilidadLogicaNegocio.ActualizarCampo("ConfirmacionComprobanteElectronico", "urlReceptor = '"
                          + EscaparSql(url1) + "'", "IdConfirmacionComprobanteElectronico = " + confirmacionComprobanteElectronico.IdConfirmacionComprobanteElectronico.ToString());
                        CosultarEstadoComprobanteEletronico(accessToken, comprobanteElectronico, url1);
                    }
                    catch (Exception)
                    {

                    }
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }


        }


        //Compras: Este metodo Funciona para mensaje Receptor V_4.3
        //ENVIO DEL XML A HACIENDA- ConfirmacionComprobanteElectronico
        public void EnviarConfirmacionComprobanteElectronicoV4_3(ComprobanteElectronico comprobanteElectronico, string accessToken)
        {

            // The emisor is kept because its CodigoActividad goes into the 4.3 message. Nothing is
            // sent without a token.
            EmisorFacturaElectronicaLogicaNegocio emisorFacturaElectronicaLogicaNegocio = new EmisorFacturaElectronicaLogicaNegocio();
            EmisorFacturaElectronica emisor = emisorFacturaElectronicaLogicaNegocio.Obtener(new EmisorFacturaElectronica { IdEmisorFacturaElectronica = 1 });

            try
            {
                //si el token existe lo envia, si no existe no envia nada
                if (accessToken != null && accessToken != "")
                {
                    //creacion del xml
                    System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
                    System.Xml.XmlDeclaration declaration = xmlDoc.CreateXmlDeclaration("1.0", "UTF-8", null);
                    System.Xml.XmlElement xmlDeclaracion = xmlDoc.DocumentElement;
                    xmlDoc.InsertBefore(declaration, xmlDeclaracion);

                    //Se busca la confirmacion de comprobante electronico
                    //Escritura del contenido del xml
                    ConfirmacionComprobanteElectronicoLogicaNegocio confirmacionComprobanteElectronicoLogicaNegocio = new ConfirmacionComprobanteElectronicoLogicaNegocio();
                    // IdEmitio must be the numeric confirmation id.
                    ConfirmacionComprobanteElectronico confirmacionComprobanteElectronico = confirmacionComprobanteElectronicoLogicaNegocio.Obtener(new ConfirmacionComprobanteElectronico { IdConfirmacionComprobanteElectronico = Convert.ToInt32(comprobanteElectronico.IdEmitio) });

                    //NEW xml serializavle para mensaje receptor
                    FacturaElectronicaV_4_3.MensajeReceptor MensajeReceptorxml = new FacturaElectronicaV_4_3.MensajeReceptor();

                    MensajeReceptorxml = CrearEstructuraMensajeReceptorV4_3(comprobanteElectronico, confirmacionComprobanteElectronico, emisor.CodigoActividad);

                    using (System.Xml.XmlWriter writer = xmlDoc.CreateNavigator().AppendChild())
                    {
                        // Creamos un serializador pasandole el tipo
                        System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(FacturaElectronicaV_4_3.MensajeReceptor));
                        // Lo serializamos con el writer de xpathnabigator
                        serializer.Serialize(writer, MensajeReceptorxml);
                    }


                    //firmar el documento xml
                    xmlDoc = FirmarDocuemtoFacturaElectronica(xmlDoc, comprobanteElectronico);
                    //se registra el xml firmado en el comprobante
                    comprobanteElectronico.XML = xmlDoc.InnerXml;
                    //se crea el objeto que se debe de enviar a hacienda
                    string json = string.Empty;
                    // Built from the signed document, so signing must come first.
                    json = CadenaConfirmarComprobanteReceptor(comprobanteElectronico, xmlDoc, confirmacionComprobanteElectronico);
                    //se vuelve a guardar el xml firmado
                    this.ModificarXML(comprobanteElectronico);

                    HttpClient cliente = Comun.Utilidades.ObtenerHttpClient();

                    System.Net.ServicePointManager.SecurityProtocol =
                    System.Net.SecurityProtocolType.Tls |
                    System.Net.SecurityProtocolType.Tls11 |
                    System.Net.SecurityProtocolType.Tls12;
                    //se limpian los headers de las peticiones que se van a realizar
                    cliente.DefaultRequestHeaders.Accept.Clear();
                    //aceptar respuestas tipo json
                    cliente.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    //poner el token en la cabecera del header
                    cliente.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);

                    //enviar el json
                    //validar si es pruebas o produccion


                    ParametroLogicaNegocio parametroLogicaNegocio = new ParametroLogicaNegocio();
                    // Parametro 3 with Valor "1" selects production; anything else goes to the
                    // sandbox.
                    Parametro servidor = parametroLogicaNegocio.Obtener(new Parametro { IdParametro = 3 });
                    string url = "";
                    if (servidor != null && servidor.Valor == "1")
                    {
                        url = "https://api.comprobanteselectronicos.go.cr/recepcion/v1/recepcion/";

                    }
                    else
                    {
                        url = "https://api-sandbox.comprobanteselectronicos.go.cr/recepcion/v1/recepcion/";
                    }
                    var task = cliente.PostAsync(url, new StringContent(json, Encoding.UTF8, "application/json"));
                    //obtener la respuesta del web service
                    UtilidadesLogicaNegocios utilidadLogicaNegocio = new UtilidadesLogicaNegocios();
                    if (!task.Result.IsSuccessStatusCode)
                    {
                        string cabeza = task.Result.ReasonPhrase;
                        string cabeza2 = "";

                        try
                        {
                            // A missing header leaves cabeza2 empty.
                            cabeza2 = cabeza + ((string[])task.Result.Headers.GetValues("X-Error-Cause"))[0];
                        }
                        catch (Exception)
                        {

                        }

                        // A duplicate is marked with Estado '01', then reported.
                        if (cabeza2.Contains("ya fue recibido anteriormente"))
                        {
                            utilidadLogicaNegocio.ActualizarCampo("ComprobanteElectronico", "Estado = '01'",
                              "IdComprobanteElectronico = " + comprobanteElectronico.IdComprobanteElectronico.ToString());

                            throw new Exception("ya fue recibido anteriormente");
                        }

                        // Same classification as the 4.4 sender: cabeza2 already contains cabeza
                        // when it is set.
                        if (cabeza2.Contains("Bad Gateway")
                                || cabeza.Contains("Bad Gateway")
                                || cabeza2.Contains("Internal Server Error")
                                || cabeza.Contains("Internal Server Error")
                                || cabeza.Contains("Forbidden")
                                || cabeza.Contains("Unauthorized")
                                || cabeza2.Contains("Unauthorized")
                                || cabeza.Contains("Time-out")
                                || cabeza2.Contains("Time-out")
                                || cabeza.Contains("Origin Error")
                                || cabeza2.Contains("Origin Error")
                                || cabeza.Contains("Server Unavailable")
                                || cabeza2.Contains("Server Unavailable")
                                || cabeza.Contains("Unavailable")
                                || cabeza2.Contains("Unavailable")
                                || cabeza.Contains("Service Unavailable"))
                        {
                            throw new Exception("Hacienda no responde, intente subir el comprobante en otro momento.");
                        }

                        throw new Exception("Hacienda no responde," + cabeza2);
                    }

                    // Steps after acceptance are best-effort, and their errors are ignored.
                    try
                    {

                        utilidadLogicaNegocio.ActualizarCampo("ComprobanteElectronico", "Estado = '01'",
                            "IdComprobanteElectronico = " + comprobanteElectronico.IdComprobanteElectronico.ToString());

                        string url1 = task.Result.Headers.GetValues("Location").ElementAt(0);

                        utilidadLogicaNegocio.ActualizarCampo("ConfirmacionComprobanteElectronico", "urlReceptor = '"
                          + EscaparSql(url1) + "'", "IdConfirmacionComprobanteElectronico = " + confirmacionComprobanteElectronico.IdConfirmacionComprobanteElectronico.ToString());
                        CosultarEstadoComprobanteEletronico(accessToken, comprobanteElectronico, url1);
                    }
                    catch (Exception)
                    {

                    }
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }


        }

    }
}
