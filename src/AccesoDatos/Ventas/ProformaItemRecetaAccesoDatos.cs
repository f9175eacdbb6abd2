/*
 * Binds generic access to ProformaItemReceta and adds a delete by proforma line and parent.
 */
using Entidades.Ventas;

namespace AccesoDatos.Ventas
{
    public class ProformaItemRecetaAccesoDatos : AccesoDatosBase<ProformaItemReceta>
    {
        public int Eliminar(int idProformaItem, int idProformaPadre)
        {
            // Both ids must match, so only one parent's recipe rows for that line are removed.
            return Sql.Ejecutar("delete from proformaitemreceta where idproformaitem = @p0 and idproformapadre = @p1", idProformaItem, idProformaPadre);
        }
    }
}
