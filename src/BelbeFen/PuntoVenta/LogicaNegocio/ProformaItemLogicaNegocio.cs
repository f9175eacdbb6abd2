using System;
using System.Collections.Generic;
using BelbeFen.PuntoVenta.Entidades;
using System.Transactions;
using BelbeFen.PuntoVenta.AccesoDatos;
using System.Data;

namespace BelbeFen.PuntoVenta.LogicaNegocio
{
    public class ProformaItemLogicaNegocio
    {
        #region Métodos de llamado a la Capa de Acceso a Datos

        public bool Existe(ProformaItem proformaItem)
        {
            ProformaItemAccesoDatos proformaItemAccesoDatos = new ProformaItemAccesoDatos();
            return proformaItemAccesoDatos.Existe(proformaItem);
        }

        public int Insertar(ProformaItem proformaItem)
        {
            ProformaItemAccesoDatos proformaItemAccesoDatos = new ProformaItemAccesoDatos();
            return proformaItemAccesoDatos.Insertar(proformaItem);
        }

        public int Modificar(ProformaItem proformaItem)
        {
            ProformaItemAccesoDatos proformaItemAccesoDatos = new ProformaItemAccesoDatos();
            return proformaItemAccesoDatos.Modificar(proformaItem);
        }

        public int Eliminar(ProformaItem proformaItem)
        {
            ProformaItemAccesoDatos proformaItemAccesoDatos = new ProformaItemAccesoDatos();
            return proformaItemAccesoDatos.Eliminar(proformaItem);
        }

        public int EliminarPorIdProforma(int idProforma)
        {
            ProformaItemAccesoDatos proformaItemAccesoDatos = new ProformaItemAccesoDatos();
            return proformaItemAccesoDatos.EliminarPorIdProforma(idProforma);
        }

        public ProformaItem Obtener(ProformaItem proformaItem)
        {
            ProformaItemAccesoDatos proformaItemAccesoDatos = new ProformaItemAccesoDatos();
            return proformaItemAccesoDatos.Obtener(proformaItem);
        }

        public List<ProformaItem> ObtenerTodos()
        {
            ProformaItemAccesoDatos proformaItemAccesoDatos = new ProformaItemAccesoDatos();
            return proformaItemAccesoDatos.ObtenerTodos();
        }

        public List<ProformaItem> Consultar(ProformaItem proformaItem, string notInEstado)
        {
            ProformaItemAccesoDatos proformaItemAccesoDatos = new ProformaItemAccesoDatos();
            return proformaItemAccesoDatos.Consultar(proformaItem, notInEstado);
        }

        public List<ProformaItem> ObtenerListaComandas(string estado, string estado2, bool? pendienteImprimir, int? idProforma, string nombreImpresora)
        {
            ProformaItemAccesoDatos proformaItemAccesoDatos = new ProformaItemAccesoDatos();
            return proformaItemAccesoDatos.ObtenerListaComandas(estado, estado2, pendienteImprimir, idProforma, nombreImpresora);
        }

        #endregion

        /// <summary>
        /// Este método se usa cuando el usuario quisiera ingresar el precio con impuesto (A este precio se le restará los impuestos y se obtendrá el precio sin impuesto).
        /// Si el usuario quisiera ingresar el precio sin impuesto, debe usar el método expuesto a continuación.
        /// </summary>
        /// <param name="facturaItem"></param>
        public void CalcularMontosItemProformaSegunTotal(ProformaItem facturaItem)
        {
            facturaItem.DescuentoMonto = 0;
            facturaItem.DescuentoPorcentaje = 0;
            facturaItem.Cantidad = ((facturaItem.Cantidad == null || facturaItem.Cantidad == 0) ? 1 : facturaItem.Cantidad);

            decimal precioConImpuesto = Math.Round((decimal)(facturaItem.Total / facturaItem.Cantidad), 3);

            facturaItem.PrecioSinImpuesto = Math.Round((decimal)(precioConImpuesto / (1 + (facturaItem.ImpuestoPorcentaje / 100))), 5);

            facturaItem.SubTotal = facturaItem.PrecioSinImpuesto * facturaItem.Cantidad - facturaItem.DescuentoMonto;

            facturaItem.TotalImpuestos = (facturaItem.ImpuestoPorcentaje == 0) ? 0 : Math.Round(((decimal)facturaItem.SubTotal * ((decimal)facturaItem.ImpuestoPorcentaje / 100)), 5);

            facturaItem.PrecioConImpuesto = facturaItem.PrecioSinImpuesto + Math.Round(((facturaItem.ImpuestoPorcentaje == 0) ? 0 : (decimal)(facturaItem.PrecioSinImpuesto * (facturaItem.ImpuestoPorcentaje / 100))), 5);
        }

        /// <summary>
        /// Este método se usa cuando el usuario ingresa el precio sin impuesto. A este precio hay que sumar luego los impuestos para obtener el precio con impuesto.
        /// Si el usuario quisiera ingresar el precio con impuesto, debe usar el método expuesto anteriormente.
        /// </summary>
        /// <param name="facturaItem"></param>
        public void CalcularMontosItemProforma(ProformaItem facturaItem)
        {
            // Si se modificó el descuento Porcentaje en el detalle
            facturaItem.DescuentoMonto = Math.Round((decimal)((facturaItem.DescuentoPorcentaje == 0) ? 0 : (facturaItem.PrecioSinImpuesto * facturaItem.Cantidad) * (facturaItem.DescuentoPorcentaje / 100)), 5);

            facturaItem.SubTotal = Convert.ToDecimal(facturaItem.PrecioSinImpuesto * facturaItem.Cantidad) - facturaItem.DescuentoMonto;

            if (facturaItem.SubTotal == null)
                facturaItem.SubTotal = 0;

            facturaItem.TotalImpuestos = (facturaItem.ImpuestoPorcentaje == 0) ? 0 : Math.Round((decimal)(facturaItem.SubTotal * (facturaItem.ImpuestoPorcentaje / 100)), 5);
            facturaItem.Total = Math.Round(Convert.ToDecimal(facturaItem.SubTotal + facturaItem.TotalImpuestos), 5);
        }

        public DataSet ProformaItem(int? idProforma)
        {
            ProformaItemAccesoDatos proformaItemAccesoDatos = new ProformaItemAccesoDatos();
            return proformaItemAccesoDatos.ProformaItem(idProforma);
        }
    }
}
