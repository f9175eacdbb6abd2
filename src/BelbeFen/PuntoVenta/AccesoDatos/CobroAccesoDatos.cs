/*
 * Reads payments (cobros) three ways. ConsultarConDetalla filters through the generic Consultar
 * and then loads each payment's related objects one query at a time. ReporteCobros returns one row
 * per collected account. ReporteMediosPago returns one row per payment method within whole days.
 * Both reports treat a null or empty text filter as absent and a null id as absent.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using AccesoDatos;
using BelbeFen.PuntoVenta.Entidades;

namespace BelbeFen.PuntoVenta.AccesoDatos
{
    public class CobroAccesoDatos : AccesoDatosBase<Cobro>
    {
        /// <summary>Los cobros que cumplen el filtro con su Cliente, su Caja (con Usuario), sus cuentas cobradas y sus medios de pago.</summary>
        public List<Cobro> ConsultarConDetalla(Cobro cobro)
        {
            // Every payment triggers up to four further queries, each on its own connection.
            var lista = Consultar(cobro);
            foreach (var x in lista)
            {
                x.Cliente = x.IdCliente == null ? null : new ClienteAccesoDatos().Obtener(new Cliente { IdCliente = x.IdCliente });
                // Caja comes from the detailed query, so it also carries its Usuario. It is null
                // when no register matches.
                x.Caja = x.IdCaja == null ? null : new CajaAccesoDatos().ConsultarConDetalle(new Caja { IdCaja = x.IdCaja }).FirstOrDefault();
                x.listaCobroCuentaPorCobrar = new CobroCuentaPorCobrarAccesoDatos().Consultar(new CobroCuentaPorCobrar { IdCobro = x.IdCobro });
                x.listaCobroMedioPago = new CobroMedioPagoAccesoDatos().Consultar(new CobroMedioPago { IdCobro = x.IdCobro });
            }
            return lista;
        }

        /// <summary>Una fila por cuenta cobrada en cada cobro, con cliente y factura; los filtros vacíos no se aplican.</summary>
        public DataSet ReporteCobros(int? idCliente, string numeroFactura, string tipoMedioPago, string tajeta, string cheque, string comprobante, int? idCobro)
        {
            // The left joins keep payments that have no collected accounts, one row each with NULL
            // account and invoice columns. The invoice filter matches either its number as text or
            // its electronic number. Payment-method filters use EXISTS, so a payment with several
            // methods still yields one row per account.
            return Sql.DataSet("select c.idcobro, c.fecharegistro, c.idcaja, c.idcliente, cl.nombre as cliente, c.monto, c.vuelto, c.saldototal, c.estado,"
                + " x.idcuentaporcobrar, f.idfactura, f.numero as numerofactura, f.numerocomprobanteelectronico, x.saldoinicial, x.montocobrado, x.saldofinal"
                + " from cobro c left join cliente cl on cl.idcliente = c.idcliente left join cobrocuentaporcobrar x on x.idcobro = c.idcobro"
                + " left join cuentaporcobrar cc on cc.idcuentaporcobrar = x.idcuentaporcobrar left join factura f on f.idfactura = cc.idfactura"
                + " where (@p0::integer is null or c.idcliente = @p0) and (@p6::integer is null or c.idcobro = @p6)"
                + " and (coalesce(@p1, '') = '' or cast(f.numero as varchar) = @p1 or f.numerocomprobanteelectronico = @p1)"
                + " and (coalesce(@p2, '') = '' or exists (select 1 from cobromediopago m where m.idcobro = c.idcobro and m.idmediopago = @p2))"
                + " and (coalesce(@p3, '') = '' or exists (select 1 from cobromediopago m where m.idcobro = c.idcobro and m.ultimos4digitos = @p3))"
                + " and (coalesce(@p4, '') = '' or exists (select 1 from cobromediopago m where m.idcobro = c.idcobro and m.numerocheque = @p4))"
                + " and (coalesce(@p5, '') = '' or exists (select 1 from cobromediopago m where m.idcobro = c.idcobro and m.comprobante = @p5))"
                + " order by c.idcobro, x.idcobrocuentaporcobrar", idCliente, numeroFactura, tipoMedioPago, tajeta, cheque, comprobante, idCobro);
        }

        /// <summary>
        /// Los medios de pago de los cobros registrados entre las fechas (días completos), por caja y cajero;
        /// documento busca el número de cheque, los últimos 4 dígitos de la tarjeta o el comprobante.
        /// </summary>
        public DataSet ReporteMediosPago(DateTime fechaInicio, DateTime fechaFin, string documento, string login, int? idCaja)
        {
            // The range is whole days: a fechaFin of the 10th at 15:30 becomes < the 11th at
            // 00:00, so the 10th is included. The register is left-joined, but a login filter then
            // drops payments with no register. documento matches cheque number, last four digits
            // or receipt.
            return Sql.DataSet("select c.idcobro, c.fecharegistro, c.idcaja, k.login, c.estado, m.idcobromediopago, m.idmediopago,"
                + " case m.idmediopago when '01' then 'Efectivo' when '02' then 'Tarjeta' when '03' then 'Cheque' when '04' then 'Transferencia' else 'Otro' end as mediopago,"
                + " m.numerocheque, m.ultimos4digitos, m.comprobante, m.monto"
                + " from cobromediopago m join cobro c on c.idcobro = m.idcobro left join caja k on k.idcaja = c.idcaja"
                + " where c.fecharegistro >= @p0 and c.fecharegistro < @p1 and (@p4::integer is null or c.idcaja = @p4) and (coalesce(@p3, '') = '' or k.login = @p3)"
                + " and (coalesce(@p2, '') = '' or m.numerocheque = @p2 or m.ultimos4digitos = @p2 or m.comprobante = @p2)"
                + " order by c.idcobro, m.idcobromediopago", fechaInicio.Date, fechaFin.Date.AddDays(1), documento, login, idCaja);
        }
    }
}
