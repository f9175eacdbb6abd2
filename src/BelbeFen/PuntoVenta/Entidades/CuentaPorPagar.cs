/*
 * A payable owed to a supplier for one purchase, with its balance.
 */
namespace BelbeFen.PuntoVenta.Entidades
{
    public class CuentaPorPagar
    {
        public int? IdCuentaPorPagar { get; set; }
        public int? IdProveedor { get; set; }
        public int? IdCompra { get; set; }
        public decimal? Saldo { get; set; }
    }
}
