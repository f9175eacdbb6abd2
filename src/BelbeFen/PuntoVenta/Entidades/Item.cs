/*
 * Holds a catalog item: codes and barcode, name, menu category, type, unit, Cabys, tax rate, cost,
 * margin, prices with and without tax, health-service and medicine data, supplier, minimum and
 * current stock, menu visibility and status.
 */
using System.Collections.Generic;
using Entidades.Restaurante;
using Entidades.Ventas;

namespace BelbeFen.PuntoVenta.Entidades
{
    public class Item
    {
        public int? IdItem { get; set; }
        public string Codigo { get; set; }
        public string CodigoBarras { get; set; }
        public string Nombre { get; set; }
        public string CategoriaMenu { get; set; }
        public string TipoArticulo { get; set; }
        public string UnidadMedida { get; set; }
        public string Cabys { get; set; }
        public decimal? ImpuestoPorcentaje { get; set; }
        public decimal? Costo { get; set; }
        public decimal? Utilidad { get; set; }
        public decimal? PrecioSinImpuesto { get; set; }
        public decimal? PrecioConImpuesto { get; set; }
        public bool? EsServicioDeSalud { get; set; }
        public string FormaFarmaceutica { get; set; }
        public string RegistroMedicamento { get; set; }
        public int? IdProveedor { get; set; }
        public string CodigoProveedor { get; set; }
        public decimal? ExistenciaMinima { get; set; }
        public bool? MostrarEnMenu { get; set; }
        public bool? Estado { get; set; }
        public decimal? Existencias { get; set; }
        /// <summary>
        /// Unlike the FacturaItem lists, these two are not initialized and stay null until
        /// assigned, so check them before looping.
        /// </summary>
        public List<ItemReceta> ListaItemRecetas { get; set; }
        public List<ClienteSucursalItem> ListaClienteSucursalItem { get; set; }
    }
}
