/*
 * Stores cash movements through MovimientoDineroAccesoDatos and prints a receipt for them. Most
 * methods forward a request unchanged to a new data-access object. RegistrarMovimientoDinero picks
 * insert, update or delete from a two-character action code, giving new records an id from
 * UtilidadesLogicaNegocios first, and then always calls ImprimirMovimientoDinero. Printing reads a
 * printer name from a local text file, several Parametro rows, and the Local and
 * EmisorFacturaElectronica rows with id 1 to choose and fill a ticket layout. Any failure during
 * printing is written to a log file instead of reaching the caller.
 */
using BelbeFen.PuntoVenta.AccesoDatos;
using BelbeFen.PuntoVenta.Entidades;
using System;
using System.Collections.Generic;
using System.IO;

namespace BelbeFen.PuntoVenta.LogicaNegocio
{
    public class MovimientoDineroLogicaNegocio
    {
        public bool Existe(MovimientoDinero movimientoDinero)
        {
            MovimientoDineroAccesoDatos dato = new MovimientoDineroAccesoDatos();
            return dato.Existe(movimientoDinero);
        }

        public int Insertar(MovimientoDinero movimientoDinero)
        {
            MovimientoDineroAccesoDatos dato = new MovimientoDineroAccesoDatos();
            return dato.Insertar(movimientoDinero);
        }

        public int Modificar(MovimientoDinero movimientoDinero)
        {
            MovimientoDineroAccesoDatos dato = new MovimientoDineroAccesoDatos();
            return dato.Modificar(movimientoDinero);
        }

        public int Eliminar(MovimientoDinero movimientoDinero)
        {
            MovimientoDineroAccesoDatos dato = new MovimientoDineroAccesoDatos();
            return dato.Eliminar(movimientoDinero);
        }

        public MovimientoDinero Obtener(MovimientoDinero movimientoDinero)
        {
            MovimientoDineroAccesoDatos dato = new MovimientoDineroAccesoDatos();
            return dato.Obtener(movimientoDinero);
        }

        public List<MovimientoDinero> ObtenerTodos()
        {
            MovimientoDineroAccesoDatos dato = new MovimientoDineroAccesoDatos();
            return dato.ObtenerTodos();
        }

        public List<MovimientoDinero> ObtenerPorFactura(int idFactura)
        {
            MovimientoDineroAccesoDatos dato = new MovimientoDineroAccesoDatos();
            return dato.ObtenerPorFactura(idFactura);
        }

        public List<MovimientoDinero> Consultar(MovimientoDinero movimientoDinero)
        {
            MovimientoDineroAccesoDatos dato = new MovimientoDineroAccesoDatos();
            return dato.Consultar(movimientoDinero);
        }

        public List<MovimientoDinero> ConsultarConDetalle(MovimientoDinero movimientoDinero)
        {
            MovimientoDineroAccesoDatos dato = new MovimientoDineroAccesoDatos();
            return dato.ConsultarConDetalle(movimientoDinero);
        }

        /// <summary>
        /// Saves one movement according to accion and then prints its receipt. The counts returned
        /// by the data layer are ignored, and its exceptions are not caught here, so a failed save
        /// stops before printing.
        /// </summary>
        public void RegistrarMovimientoDinero(MovimientoDinero movimientoDinero, string accion)
        {
            MovimientoDineroAccesoDatos dato = new MovimientoDineroAccesoDatos();
            // "01" inserts, "02" updates and "03" deletes. Any other code, including null, saves
            // nothing but still prints the receipt below.
            if (accion == "01") //Nuevo
            {
                LogicaNegocios.UtilidadesLogicaNegocios utilidad = new LogicaNegocios.UtilidadesLogicaNegocios();
                // The id is set on the caller's object before Insertar, so the printed receipt
                // shows the same number that was stored. The third argument is the condition "1 =
                // 1", which is true for every row.
                movimientoDinero.IdMovientoDinero = utilidad.ObtenerValorMaximo("MovimientoDinero", "IdMovientoDinero", "1 = 1");
                dato.Insertar(movimientoDinero);
            }
            else if (accion == "02") //Modificar
            {
                dato.Modificar(movimientoDinero);
            }
            else if (accion == "03") //Eliminar
            {
                dato.Eliminar(movimientoDinero);
            }

            // Runs for every action, including deletion. A removed movement still produces a
            // ticket, and every layout calls AbreCajon.
            ImprimirMovimientoDinero(movimientoDinero);
        }

        /// <summary>
        /// Builds and sends a receipt for one movement. Every exception inside, from parameter
        /// lookups to printing, is caught and logged, so callers never see a printing failure.
        /// </summary>
        public void ImprimirMovimientoDinero(MovimientoDinero movimientoDinero )
        {
            try
            {
                ParametroLogicaNegocio parametroLogicaNegocio = new ParametroLogicaNegocio();
                LogicaNegocios.UtilidadesLogicaNegocios u = new LogicaNegocios.UtilidadesLogicaNegocios();
                // The printer name comes from a text file at a fixed path on C:, read through
                // UtilidadesLogicaNegocios with null as its second argument.
                string nombreImpresora = u.ObtenerNombreImpresoraRestaurente("C:\\MIRILIX_System\\ImpresoraLocal.txt", null);
                Parametro parametroUsarImpresora = parametroLogicaNegocio.Obtener(new Parametro() { IdParametro = 15 });
                // Parameter 15 selects the layout. If it is missing or "0", CrearTicket only opens
                // the cash drawer and prints with no text lines added. If it is "1", the
                // CrearTicket58 layout is used, and any other value uses the full CrearTicket
                // layout in the inner else branch.
                if (parametroUsarImpresora == null || parametroUsarImpresora.Valor == "0") //TAMAÑO TICKET NEGRO Y LARGO
                {
                    Comun.CrearTicket ticket = new Comun.CrearTicket();
                    ticket.AbreCajon();
                    ticket.ImprimirTicket(nombreImpresora);
                }
                else
                {
                    Parametro parametro = parametroLogicaNegocio.Obtener(new Parametro() { IdParametro = 11 }); // Id del Parametro que indica el ancho del ticket
                    EmisorFacturaElectronicaLogicaNegocio emisorFacturaElectronicaLogicaNegocio = new EmisorFacturaElectronicaLogicaNegocio();
                    EmisorFacturaElectronica emisorFacturaElectronica = emisorFacturaElectronicaLogicaNegocio.Obtener(new EmisorFacturaElectronica() { IdEmisorFacturaElectronica = 1 });
                    LocalLogicaNegocio localLogicaNegocio = new LocalLogicaNegocio();
                    Local local = localLogicaNegocio.Obtener(new Local() { IdLocal = 1 });
                    // A missing Local row is replaced by an empty Local, so its name and address
                    // can still be passed to the ticket.
                    local = local == null ? new Local() : local;

                    // Only "01" counts as an entry. Every other type code, null included, prints
                    // as Salida.
                    string TipoMovimiento = movimientoDinero.TipoMovimientoDinero == "01" ? "Entrada" : "Salida"; 

                    if (parametroUsarImpresora != null && parametroUsarImpresora.Valor == "1") //TAMAÑO TICKET PEQUEÑO BL-80MM
                    {
                        Comun.CrearTicket58 ticket = new Comun.CrearTicket58();
                        ticket.TextoCentro(local.Nombre);
                        ticket.TextoCentro(local.Direccion);
                        ticket.TextoCentro("Ced. " + emisorFacturaElectronica.Identificacion);
                        ticket.TextoCentro("Tel  " + emisorFacturaElectronica.Telefono.ToString());

                        ticket.TextoIzquierda("");
                        ticket.TextoIzquierda("Movimiento # " + movimientoDinero.IdMovientoDinero.ToString());
                        ticket.TextoIzquierda("Caja # " + movimientoDinero.IdCaja.ToString());
                        ticket.TextoIzquierda("Fecha: " + movimientoDinero.FechaRegistro.ToString());

                        ticket.TextoIzquierda("");
                        ticket.lineasAsteriscos();
                        ticket.TextoIzquierda("Tipo: " + TipoMovimiento);
                        // The amount is converted to decimal and rounded to two places with the
                        // default to-even rule, so 12.345 prints as 12.34 and 12.355 as 12.36.
                        ticket.TextoIzquierda("Monto: " + Math.Round((decimal)movimientoDinero.Monto, 2).ToString());
                        ticket.TextoIzquierda("Motivo : " + movimientoDinero.Motivo);
                        ticket.lineasAsteriscos();
                        parametro = parametroLogicaNegocio.Obtener(new Parametro() { IdParametro = 5 });// Id del Parametro que indica el # de lineas a saltar al final
                        if (parametro != null)
                        {
                            int n = 0;
                            if (int.TryParse(parametro.Valor, out n))
                            {
                                // The loop runs n + 1 times because of <=, so a value of "3" feeds
                                // four blank lines. A negative value feeds none, and a missing or
                                // non-numeric value skips the feed entirely.
                                for (int a = 0; a <= n; a++)
                                {
                                    ticket.TextoIzquierda("");
                                }
                            }
                        }
                        ticket.AbreCajon();
                        ticket.CortaTicket();
                        ticket.ImprimirTicket(nombreImpresora);
                    }
                    else
                    {
                        // Same content as the CrearTicket58 branch, built with CrearTicket
                        // instead.
                        Comun.CrearTicket ticket = new Comun.CrearTicket();
                        ticket.TextoCentro(local.Nombre);
                        ticket.TextoCentro(local.Direccion);
                        ticket.TextoCentro("Ced. " + emisorFacturaElectronica.Identificacion);
                        ticket.TextoCentro("Tel  " + emisorFacturaElectronica.Telefono.ToString());

                        ticket.TextoIzquierda("");
                        ticket.TextoIzquierda("Movimiento # " + movimientoDinero.IdMovientoDinero.ToString());
                        ticket.TextoIzquierda("Caja # " + movimientoDinero.IdCaja.ToString());
                        ticket.TextoIzquierda("Fecha: " + movimientoDinero.FechaRegistro.ToString());

                        ticket.TextoIzquierda("");
                        ticket.lineasAsteriscos();
                        ticket.TextoIzquierda("Tipo: " + TipoMovimiento);
                        ticket.TextoIzquierda("Monto: " + Math.Round((decimal)movimientoDinero.Monto, 2).ToString());
                        ticket.TextoIzquierda("Motivo : " + movimientoDinero.Motivo);
                        ticket.lineasAsteriscos();

                        // This layout adds one blank line before the parameter-5 feed, which the
                        // small layout lacks. With "3" it ends with five blank lines after the
                        // asterisks.
                        ticket.TextoIzquierda("");
                        parametro = parametroLogicaNegocio.Obtener(new Parametro() { IdParametro = 5 });// Id del Parametro que indica el # de lineas a saltar al final
                        if (parametro != null)
                        {
                            int n = 0;
                            if (int.TryParse(parametro.Valor, out n))
                            {
                                for (int a = 0; a <= n; a++)
                                {
                                    ticket.TextoIzquierda("");
                                }
                            }
                        }
                        ticket.AbreCajon();
                        ticket.CortaTicket();
                        ticket.ImprimirTicket(nombreImpresora);
                    }
                }
            }
            catch (Exception ex)
            {
                // Logging has its own try, so a failure to write the log, such as a missing
                // folder, is swallowed along with the original error.
                try
                {
                    // Each failure appends one block with the time, message, stack trace and full
                    // ToString to a fixed log file, which AppendText creates if it is absent.
                    using (StreamWriter w = File.AppendText("C:\\MIRILIX_System\\Bitacora.txt"))
                    {
                        w.WriteLine("---------------Evento----------------");
                        // MMM writes the month as the current culture's abbreviated name.
                        w.WriteLine("Fecha: " + DateTime.Now.ToString("dd/MMM/yyyy HH:mm:ss"));
                        w.WriteLine("Error: " + ex.Message);
                        w.WriteLine("StackTrace: " + ex.StackTrace);
                        w.WriteLine("ToString: " + ex.ToString());
                        w.WriteLine("----------------------------------------");
                        w.Flush();
                        w.Close();
                    }
                }
                catch (Exception)
                { }
            }
        }

    }
}
