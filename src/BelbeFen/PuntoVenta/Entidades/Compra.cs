/*
 * Purchase header with its amounts in Moneda at TipoCambioCompra, the electronic document data
 * (Clave, number, confirmation type), totals, and four separate tax total fields next to
 * Impuestos. Unlike the lists in Cobro, ListadoCompraItem has no initializer, so it is null until
 * it is assigned and callers must check it before iterating.
 */
using System;
using System.Collections.Generic;

namespace BelbeFen.PuntoVenta.Entidades
{
    public class Compra
    {
        public int? IdCompra { get; set; }
        public int? IdCompraAnular { get; set; }
        public int? IdProveedor { get; set; }
        public DateTime? FechaRegistro { get; set; }
        public string CodigoActividad { get; set; }
        public string ModoPago { get; set; }
        public string Moneda { get; set; }
        public decimal? TipoCambioCompra { get; set; }
        public string Clave { get; set; }
        public string NumeroComprobanteElectronico { get; set; }
        public string TipoConfirmacionComprobanteElectronico { get; set; }
        public decimal? TotalGravada { get; set; }
        public decimal? TotalExento { get; set; }
        public decimal? Descuento { get; set; }
        public decimal? Impuestos { get; set; }
        public decimal? TotalImpuesto1 { get; set; }
        public decimal? TotalImpuesto2 { get; set; }
        public decimal? TotalImpuesto4 { get; set; }
        public decimal? TotalImpuesto13 { get; set; }
        public decimal? Total { get; set; }
        public Proveedor Proveedor { get; set; }
        public List<CompraItem> ListadoCompraItem { get; set; }
    }
}
