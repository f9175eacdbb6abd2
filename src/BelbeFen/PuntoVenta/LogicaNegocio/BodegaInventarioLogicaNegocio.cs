using BelbeFen.PuntoVenta.AccesoDatos;
using BelbeFen.PuntoVenta.Entidades;

namespace BelbeFen.PuntoVenta.LogicaNegocio
{
    public class BodegaInventarioLogicaNegocio
    {
        /// <summary>
        /// reemplazarExistencias: true fija las existencias en cantidad; false le suma cantidad (negativa para rebajar).
        /// Si el ítem no tiene fila en la bodega, la inserta.
        /// </summary>
        public int RegistrarBodegaInventario(BodegaInventario bodegaInventario, decimal cantidad, bool reemplazarExistencias)
        {
            BodegaInventarioAccesoDatos bodegaInventarioAccesoDatos = new BodegaInventarioAccesoDatos();
            BodegaInventario actual = bodegaInventarioAccesoDatos.Obtener(bodegaInventario);
            bodegaInventario.Existencias = reemplazarExistencias || actual == null ? cantidad : (actual.Existencias ?? 0) + cantidad;
            return actual == null ? bodegaInventarioAccesoDatos.Insertar(bodegaInventario) : bodegaInventarioAccesoDatos.Modificar(bodegaInventario);
        }
    }
}
