using System;
using AccesoDatos;
using BelbeFen.PuntoVenta.Entidades;

namespace BelbeFen.PuntoVenta.AccesoDatos
{
    public class NotaClienteItemAccesoDatos : AccesoDatosBase<NotaClienteItem>
    {
        /// <summary>Inserta la línea; sin NumeroLinea le da el siguiente de su nota.</summary>
        public new int Insertar(NotaClienteItem notaClienteItem)
        {
            // Without NumeroLinea, the line takes max plus one within the same nota, so the first
            // line gets 1.
            if (notaClienteItem.NumeroLinea == null)
                notaClienteItem.NumeroLinea = Convert.ToInt32(Sql.Escalar("select coalesce(max(numerolinea), 0) + 1 from notaclienteitem where idnotacliente = @p0",
                    notaClienteItem.IdNotaCliente));
            return base.Insertar(notaClienteItem);
        }
    }
}
