/*
 * Builds the tax detail for one invoice item as a list holding a single tax entry, whose rate and
 * amount are the item's tax percentage and total taxes written as invariant-culture strings.
 */
using BelbeFen.PuntoVenta.AccesoDatos;
using System;
using System.Globalization;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Serialization;
using System.Security.Cryptography;
using System.Collections.Generic;
using FirmaXadesNet;
using System.Xml.Schema;
using FirmaXadesNet.Crypto;
using System.Web;
using ActiveUp.Net.Mail;
using Comun;
using System.Transactions;
using FacturaElectronicaV_4_2;

namespace BelbeFen.PuntoVenta.LogicaNegocio {
    public partial class ComprobanteElectronicoLogicaNegocio {
        private List<ImpuestoType> DetalleImpuestoFactura(Entidades.FacturaItem facturaItem) {
            List<ImpuestoType> detalleImpuestos = new List<ImpuestoType>();
            ImpuestoType impuestoType = new ImpuestoType();
            // The code is parsed from the enum member name "Item01", so Enum.Parse throws if that
            // name is absent.
            impuestoType.Codigo = (ImpuestoTypeCodigo)Enum.Parse(typeof(ImpuestoTypeCodigo), "Item01");
            // Value throws on null. The "#" makes 13 become "13.00000" but 0.5 become ".50000" and
            // 0 become ".00000".
            impuestoType.Tarifa = facturaItem.ImpuestoPorcentaje.Value.ToString("#.00000", CultureInfo.InvariantCulture);
            impuestoType.Monto = facturaItem.TotalImpuestos.Value.ToString("#.00000", CultureInfo.InvariantCulture);
            detalleImpuestos.Add(impuestoType);
            return detalleImpuestos;
        }
    }
}
