/*
 * Forwards supplier (Proveedor) reads and writes straight to ProveedorAccesoDatos, building a new
 * data-access object on every call, so no state is kept between calls. RegistrarProveedor is the
 * one method with logic of its own: it maps an action code to insert, update or delete, and for an
 * insert it assigns the key before writing. The two ...Comprobantes queries likewise hand back the
 * data layer's lists unchanged.
 */
using System.Collections.Generic;
using BelbeFen.PuntoVenta.Entidades;
using System.Transactions;
using BelbeFen.PuntoVenta.AccesoDatos;
using LogicaNegocios;

namespace BelbeFen.PuntoVenta.LogicaNegocio
{
    public class ProveedorLogicaNegocio
    {
        #region Métodos de llamado a la Capa de Acceso a Datos

        public bool Existe(Proveedor proveedor)
        {
            ProveedorAccesoDatos proveedorAccesoDatos = new ProveedorAccesoDatos();
            return proveedorAccesoDatos.Existe(proveedor);
        }

        /// <summary>
        /// Writes the entity as given, without assigning IdProveedor; RegistrarProveedor is the
        /// path that fills the key first.
        /// </summary>
        public int Insertar(Proveedor proveedor)
        {
            ProveedorAccesoDatos proveedorAccesoDatos = new ProveedorAccesoDatos();
            return proveedorAccesoDatos.Insertar(proveedor);
        }

        public int Modificar(Proveedor proveedor)
        {
            ProveedorAccesoDatos proveedorAccesoDatos = new ProveedorAccesoDatos();
            return proveedorAccesoDatos.Modificar(proveedor);
        }

        public int Eliminar(Proveedor proveedor)
        {
            ProveedorAccesoDatos proveedorAccesoDatos = new ProveedorAccesoDatos();
            return proveedorAccesoDatos.Eliminar(proveedor);
        }

        public Proveedor Obtener(Proveedor proveedor)
        {
            ProveedorAccesoDatos proveedorAccesoDatos = new ProveedorAccesoDatos();
            return proveedorAccesoDatos.Obtener(proveedor);
        }

        public List<Proveedor> ObtenerTodos()
        {
            ProveedorAccesoDatos proveedorAccesoDatos = new ProveedorAccesoDatos();
            return proveedorAccesoDatos.ObtenerTodos();
        }

        public List<Proveedor> Consultar(Proveedor proveedor)
        {
            ProveedorAccesoDatos proveedorAccesoDatos = new ProveedorAccesoDatos();
            return proveedorAccesoDatos.Consultar(proveedor);
        }

        #endregion

        #region Métodos

        /// <summary>
        /// Action codes: "01" inserts, "02" modifies and "03" deletes. Any other value, null
        /// included, matches no branch and the call writes nothing. The row counts the data layer
        /// returns are not passed back to the caller.
        /// </summary>
        public void RegistrarProveedor(Proveedor proveedor, string accion)
        {
            ProveedorAccesoDatos proveedorAccesoDatos = new ProveedorAccesoDatos();

            if (accion == "01")
            {
                UtilidadesLogicaNegocios utilidadesLogicaNegocios = new UtilidadesLogicaNegocios();
                // The key comes from ObtenerValorMaximo on the Proveedor table's IdProveedor
                // column, with the condition 1 = 1, which holds for every row. It is set on the
                // entity before Insertar so that the insert carries it.
                proveedor.IdProveedor = utilidadesLogicaNegocios.ObtenerValorMaximo("Proveedor", "IdProveedor", "1 = 1");
                proveedorAccesoDatos.Insertar(proveedor);
            }
            else if (accion == "02")
                proveedorAccesoDatos.Modificar(proveedor);
            else if (accion == "03")
                proveedorAccesoDatos.Eliminar(proveedor);
        }

        #endregion

        public List<Proveedor> ObtenerProveedorSegunConfirmacionComprobantes()
        {
            ProveedorAccesoDatos proveedorAccesoDatos = new ProveedorAccesoDatos();
            return proveedorAccesoDatos.ObtenerProveedorSegunConfirmacionComprobantes();
        }

        public List<Proveedor> ObtenerReceptoresSegunConfirmacionComprobantes()
        {
            ProveedorAccesoDatos proveedorAccesoDatos = new ProveedorAccesoDatos();
            return proveedorAccesoDatos.ObtenerReceptoresSegunConfirmacionComprobantes();
        }
    }
}
