using System;
using System.Linq;
using BelbeFen.PuntoVenta.Entidades;
using BelbeFen.PuntoVenta.LogicaNegocio;
using Xunit;

namespace PuntoVenta.Tests
{
    public class ProveedorTest
    {
        [Fact]
        public void RegistrarProveedorDaIdNuevoModificaYElimina()
        {
            var proveedores = new ProveedorLogicaNegocio();
            // Read before registering: the new supplier must get exactly this id, so a row
            // inserted in between would fail the test.
            int esperado = Ayuda.Id("Proveedor", "IdProveedor");
            var p = new Proveedor { Nombre = "Distribuidora", TipoIdentificacion = "02", Identificacion = Ayuda.Unico("3101"), CorreoElectronico = "ventas@dist.cr", IdProvincia = 1 };
            // Action codes: "01" registers, "02" modifies and "03" deletes, as the asserts that
            // follow check.
            proveedores.RegistrarProveedor(p, "01");
            Assert.Equal(esperado, p.IdProveedor);
            Proveedor leido = proveedores.Obtener(new Proveedor { IdProveedor = esperado });
            Assert.Equal((p.Identificacion, "ventas@dist.cr", 1), (leido.Identificacion, leido.CorreoElectronico, leido.IdProvincia.Value));

            p.Nombre = "Distribuidora del Valle";
            proveedores.RegistrarProveedor(p, "02");
            Assert.Equal(p.Nombre, proveedores.Obtener(new Proveedor { IdProveedor = esperado }).Nombre);
            proveedores.RegistrarProveedor(p, "03");
            Assert.False(proveedores.Existe(new Proveedor { IdProveedor = esperado }));
        }

        [Fact]
        public void ProveedoresYReceptoresSalenDeLasConfirmaciones()
        {
            var proveedores = new ProveedorLogicaNegocio();
            string registrado = Ayuda.Unico("A"), sinRegistrar = Ayuda.Unico("B"), receptorA = Ayuda.Unico("RA"), receptorB = Ayuda.Unico("RB");
            proveedores.RegistrarProveedor(new Proveedor { Nombre = "Registrado SA", Identificacion = registrado }, "01");
            // The same supplier and receptor are confirmed twice, yet each must still appear only
            // once in both lists.
            Confirmar(registrado, "Nombre en el XML", receptorA);
            Confirmar(registrado, "Nombre en el XML", receptorA);
            Confirmar(sinRegistrar, "Proveedor B", receptorB);

            var lista = proveedores.ObtenerProveedorSegunConfirmacionComprobantes();
            // A registered supplier takes its catalogue name rather than the one in the XML; an
            // unregistered one takes the name from the confirmation.
            Assert.Equal("Registrado SA", Assert.Single(lista, x => x.Identificacion == registrado).Nombre);
            Assert.Equal("Proveedor B", Assert.Single(lista, x => x.Identificacion == sinRegistrar).Nombre);
            var receptores = proveedores.ObtenerReceptoresSegunConfirmacionComprobantes();
            Assert.Single(receptores, x => x.Identificacion == receptorA);
            Assert.Single(receptores, x => x.Identificacion == receptorB);
        }

        static void Confirmar(string proveedor, string nombre, string receptor)
        {
            new ConfirmacionComprobanteElectronicoLogicaNegocio().Insertar(new ConfirmacionComprobanteElectronico
            {
                IdConfirmacionComprobanteElectronico = Ayuda.Id("ConfirmacionComprobanteElectronico", "IdConfirmacionComprobanteElectronico"),
                Clave = Ayuda.Unico("clave"), TipoComprobante = "01", FechaEmision = DateTime.Today, FechaDeRegistro = DateTime.Now,
                IdentificacionProveedor = proveedor, NombreProveedor = nombre, ReceptorIdentificacion = receptor, TipoAccion = "05"
            });
        }
    }
}
