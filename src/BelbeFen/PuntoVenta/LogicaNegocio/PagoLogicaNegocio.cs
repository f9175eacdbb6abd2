/*
 * Business layer for payments. The plain methods each build a fresh PagoAccesoDatos and pass the
 * call through. RegistrarPago wraps a whole payment operation in one transaction. For action "01"
 * it stores the payment header, then each linked payable line with a positive amount, and lowers
 * that payable's balance. For "02" and "03" it only updates or deletes the header row. Ids come
 * from UtilidadesLogicaNegocios before each insert, so the header must be written before its
 * lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Transactions;
using BelbeFen.PuntoVenta.AccesoDatos;
using BelbeFen.PuntoVenta.Entidades;

namespace BelbeFen.PuntoVenta.LogicaNegocio
{
    public class PagoLogicaNegocio
    {
        public bool Existe(Pago pago)
        {
            return new PagoAccesoDatos().Existe(pago);
        }

        public int Insertar(Pago pago)
        {
            return new PagoAccesoDatos().Insertar(pago);
        }

        public int Modificar(Pago pago)
        {
            return new PagoAccesoDatos().Modificar(pago);
        }

        public int Eliminar(Pago pago)
        {
            return new PagoAccesoDatos().Eliminar(pago);
        }

        public Pago Obtener(Pago pago)
        {
            return new PagoAccesoDatos().Obtener(pago);
        }

        public List<Pago> ObtenerTodos()
        {
            return new PagoAccesoDatos().ObtenerTodos();
        }

        public List<Pago> Consultar(Pago pago)
        {
            return new PagoAccesoDatos().Consultar(pago);
        }

        public List<Pago>ConsultarConDetalla(Pago pago)
        {
            return new PagoAccesoDatos().ConsultarConDetalla(pago);
        }

        /// <summary>
        /// accion picks the operation: "01" registers, "02" modifies and "03" deletes. Any other
        /// value writes nothing, yet it still completes the scope and returns the id.
        /// </summary>
        public int RegistrarPago(Pago pago, string accion)
        {
            PagoAccesoDatos pagoAccesoDatos = new PagoAccesoDatos();
            PagoCuentaPorPagarLogicaNegocio pagoCuentaPorPagarLogicaNegocio = new PagoCuentaPorPagarLogicaNegocio();
            PagoMedioPagoLogicaNegocio pagoMedioPagoLogicaNegocio = new PagoMedioPagoLogicaNegocio();
            CuentaPorPagarLogicaNegocio cuentaPorPagarLogicaNegocio = new CuentaPorPagarLogicaNegocio();
            BodegaInventarioLogicaNegocio bodegaInventarioLogicaNegocio = new BodegaInventarioLogicaNegocio();

            // Database work on connections that enlist in this scope commits only when Complete is
            // reached; an exception before that point rolls all of it back.
            using (var ts = new TransactionScope())
            {
                if (accion == "01")
                {
                    LogicaNegocios.UtilidadesLogicaNegocios utilidadesLogicaNegocios = new LogicaNegocios.UtilidadesLogicaNegocios();

                    pago.IdPago = utilidadesLogicaNegocios.ObtenerValorMaximo("Pago", "IdPago", "1 = 1");
                    pagoAccesoDatos.Insertar(pago);
                    // Every line gets the new header id, including zero-amount lines that are not
                    // saved below.
                    pago.listaPagoCuentaPorPagar.ForEach(x => { x.IdPago = pago.IdPago; });
                    // Only lines with MontoPagado above zero become rows, and ToList takes a
                    // snapshot of the filter before the loop starts.
                    foreach (PagoCuentaPorPagar pagoCuentaPorPagar in pago.listaPagoCuentaPorPagar.Where(x => x.MontoPagado > 0).ToList())
                    {
                        pagoCuentaPorPagar.IdPagoCuentaPorPagar = utilidadesLogicaNegocios.ObtenerValorMaximo("PagoCuentaPorPagar", "IdPagoCuentaPorPagar", "1 = 1");
                        pagoCuentaPorPagarLogicaNegocio.Insertar(pagoCuentaPorPagar);

                        CuentaPorPagar cuentaPorPagar = cuentaPorPagarLogicaNegocio.
                            Obtener(new CuentaPorPagar
                            {
                                IdCuentaPorPagar = pagoCuentaPorPagar.IdCuentaPorPagar
                            });
                        // Example: a balance of 1000 with 250.4 paid becomes 749.6, which is
                        // written as 750 because Math.Round with zero digits drops the decimals
                        // before the value goes into the update text.
                        cuentaPorPagar.Saldo = cuentaPorPagar.Saldo - pagoCuentaPorPagar.MontoPagado;
                        utilidadesLogicaNegocios.ActualizarCampo("CuentaPorPagar", "Saldo=" + Math.Round(cuentaPorPagar.Saldo.Value, 0).ToString(), "IdCuentaPorPagar = " + cuentaPorPagar.IdCuentaPorPagar);
                    }
                }
                else if (accion == "02")
                {
                    pagoAccesoDatos.Modificar(pago);
                }
                else if (accion == "03")
                {
                    pagoAccesoDatos.Eliminar(pago);
                }

                ts.Complete();
            }
            // Value throws if IdPago is null, which can happen for actions other than "01" when
            // the caller left it unset.
            return pago.IdPago.Value;
        }
    }
}
