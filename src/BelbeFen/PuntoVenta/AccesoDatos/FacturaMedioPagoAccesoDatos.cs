/*
 * FacturaMedioPago data access built only from inherited AccesoDatosBase members.
 */
using AccesoDatos;
using BelbeFen.PuntoVenta.Entidades;

namespace BelbeFen.PuntoVenta.AccesoDatos
{
    public class FacturaMedioPagoAccesoDatos : AccesoDatosBase<FacturaMedioPago>
    {
    }
}
