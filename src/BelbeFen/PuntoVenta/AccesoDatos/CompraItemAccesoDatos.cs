using System.Data;
using AccesoDatos;
using BelbeFen.PuntoVenta.Entidades;

namespace BelbeFen.PuntoVenta.AccesoDatos
{
    public class CompraItemAccesoDatos : AccesoDatosBase<CompraItem>
    {
        /// <summary>Líneas de la compra (todas si idCompra es null) con el código y nombre del ítem.</summary>
        public DataSet CompraItem(int? idCompra)
        {
            return Sql.DataSet("select ci.*, i.codigo, i.nombre from compraitem ci left join item i on i.iditem = ci.iditem"
                + " where @p0::integer is null or ci.idcompra = @p0 order by ci.idcompra, ci.numerolinea", idCompra);
        }
    }
}
