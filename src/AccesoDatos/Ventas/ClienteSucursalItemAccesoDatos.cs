/*
 * Reads and deletes the items assigned to client branches, filtering by client through the branch
 * row.
 */
using System.Collections.Generic;
using Entidades.Ventas;

namespace AccesoDatos.Ventas
{
    public class ClienteSucursalItemAccesoDatos : AccesoDatosBase<ClienteSucursalItem>
    {
        public int Eliminar(int? idClienteSucursalItem)
        {
            return Eliminar(new ClienteSucursalItem { IdClienteSucursalItem = idClienteSucursalItem });
        }

        /// <summary>Artículos de las sucursales; cada filtro nulo no filtra (idCliente por la sucursal).</summary>
        public List<ClienteSucursalItem> Obtener(int? idCliente, int? idClienteSucursal, int? idItem)
        {
            // Casting each parameter to integer gives PostgreSQL a type for NULL arguments. The
            // left join keeps items whose branch row is missing unless idCliente is given, because
            // s.idcliente is then NULL and fails the equality.
            return Sql.Lista<ClienteSucursalItem>("select i.* from clientesucursalitem i left join clientesucursal s on s.idclientesucursal = i.idclientesucursal"
                + " where (@p0::integer is null or s.idcliente = @p0) and (@p1::integer is null or i.idclientesucursal = @p1)"
                + " and (@p2::integer is null or i.iditem = @p2) order by i.idclientesucursalitem", idCliente, idClienteSucursal, idItem);
        }
    }
}
