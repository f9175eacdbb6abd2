using System;
using System.Data;
using System.Linq;
using BelbeFen.PuntoVenta.Entidades;
using BelbeFen.PuntoVenta.LogicaNegocio;
using Xunit;

namespace PuntoVenta.Tests
{
    public class LedgerTest
    {
        [Fact]
        public void DetallesDeConfirmacionSeConsultanReportanYEliminan()
        {
            int idc = Ayuda.Id("ConfirmacionComprobanteElectronico", "IdConfirmacionComprobanteElectronico");
            string proveedor = Ayuda.Unico("P"), receptor = Ayuda.Unico("R");
            // Today at midnight: emission falls two days back and registration at 10:00 today.
            DateTime hoy = DateTime.Today;
            new ConfirmacionComprobanteElectronicoLogicaNegocio().Insertar(new ConfirmacionComprobanteElectronico
            {
                IdConfirmacionComprobanteElectronico = idc, Clave = Ayuda.Unico("clave"), TipoComprobante = "01", FechaEmision = hoy.AddDays(-2),
                FechaDeRegistro = hoy.AddHours(10), IdentificacionProveedor = proveedor, ReceptorIdentificacion = receptor,
                TipoAccion = "05", TipoConfirmacionComprobanteElectronico = "05", TotalComprobante = 1130m
            });
            var detalles = new ConfirmacionComprobanteElectronicoDetalleLogicaNegocio();
            for (int linea = 1; linea <= 2; linea++)
                detalles.Insertar(new ConfirmacionComprobanteElectronicoDetalle
                {
                    IdConfirmacionComprobanteElectronico = idc, IdConfirmacionComprobanteElectronicoDetalle = linea, NumeroLinea = linea,
                    Codigo = "C" + linea, Cantidad = linea, ImpuestoPorcentaje = 13m, SubTotal = 500m * linea, MontoTotalLinea = 565m * linea
                });
            Assert.Equal(new[] { 1, 2 }, detalles.Consultar(new ConfirmacionComprobanteElectronicoDetalle { IdConfirmacionComprobanteElectronico = idc }).Select(d => d.NumeroLinea.Value));

            // Each report call covers three days back to today for this run's unique supplier.
            Func<string, bool, string, string, DataRowCollection> reporte = (filtro, aceptado, rec, tipo) =>
                detalles.ReporteConfirmaciones(hoy.AddDays(-3), hoy, proveedor, filtro, aceptado, rec, tipo).Tables[0].Rows;
            DataRowCollection filas = reporte("FechaEmision", false, null, null);
            Assert.Equal(2, filas.Count);
            Assert.Equal(1130m, Convert.ToDecimal(filas[1]["montototallinea"]));
            // Registration at 10:00 today lies past the hoy bound, yet both rows are expected, so
            // the end date must count the whole day.
            Assert.Equal(2, reporte("FechaRegistro", false, receptor, "05").Count);
            // A receptor other than this run's excludes both lines.
            Assert.Equal(0, reporte("FechaEmision", false, "otro", null).Count);
            Assert.Equal(0, reporte("FechaEmision", true, null, null).Count);
            // The range from ten to five days back does not reach the emission date two days back.
            Assert.Equal(0, detalles.ReporteConfirmaciones(hoy.AddDays(-10), hoy.AddDays(-5), proveedor, "FechaEmision", false, "", "").Tables[0].Rows.Count);

            // The return value is the number of detail rows deleted, here both lines.
            Assert.Equal(2, detalles.EliminarPorConfirmacion(idc));
            Assert.Empty(detalles.Consultar(new ConfirmacionComprobanteElectronicoDetalle { IdConfirmacionComprobanteElectronico = idc }));
        }
    }
}
