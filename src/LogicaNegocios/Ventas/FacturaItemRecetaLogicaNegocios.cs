/*
 * Thin pass-through that inserts invoice item recipe rows through FacturaItemRecetaAccesoDatos.
 * Consultar forwards an entity and returns the list the data layer builds from it.
 */
using AccesoDatos.Ventas;
using Entidades.Ventas;
using System.Collections.Generic;
using System.Transactions;

namespace LogicaNegocios.Ventas
{
    public class FacturaItemRecetaLogicaNegocios
    {
        public int Insertar(FacturaItemReceta facturaItemReceta)
        {
            return new FacturaItemRecetaAccesoDatos().Insertar(facturaItemReceta);
        }

        public List<FacturaItemReceta> Consultar(FacturaItemReceta facturaItemReceta)
        {
            return new FacturaItemRecetaAccesoDatos().Consultar(facturaItemReceta);
        }
    }
}
