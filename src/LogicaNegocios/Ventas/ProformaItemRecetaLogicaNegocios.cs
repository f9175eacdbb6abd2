/*
 * Forwards proforma item recipe inserts, queries and deletes to ProformaItemRecetaAccesoDatos,
 * with no extra logic and no transactions.
 */
using AccesoDatos.Ventas;
using Entidades.Ventas;
using System.Collections.Generic;
using System.Transactions;

namespace LogicaNegocios.Ventas
{
    public class ProformaItemRecetaLogicaNegocios
    {
        public int Insertar(ProformaItemReceta proformaItemReceta)
        {
            return new ProformaItemRecetaAccesoDatos().Insertar(proformaItemReceta);
        }

        public List<ProformaItemReceta> Consultar(ProformaItemReceta proformaItemReceta)
        {
            return new ProformaItemRecetaAccesoDatos().Consultar(proformaItemReceta);
        }

        /// <summary>
        /// Both ids go to the data layer unchanged, and the int it returns is passed back as is.
        /// </summary>
        public int Eliminar(int idProformaItem, int idProformaPadre)
        {
            return new ProformaItemRecetaAccesoDatos().Eliminar(idProformaItem, idProformaPadre);
        }
    }
}
