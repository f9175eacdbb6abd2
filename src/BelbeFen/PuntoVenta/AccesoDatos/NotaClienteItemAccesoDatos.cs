using AccesoDatos;
using BelbeFen.PuntoVenta.Entidades;

namespace BelbeFen.PuntoVenta.AccesoDatos
{
    public class NotaClienteItemAccesoDatos : AccesoDatosBase<NotaClienteItem>
    {
    }
}
