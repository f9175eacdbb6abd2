/*
 * Provides pass-through CRUD for tables plus RegistrarMesa. RegistrarMesa handles only action
 * "01": inside a TransactionScope it assigns IdMesa from ObtenerValorMaximo and inserts the table.
 */
using System.Collections.Generic;
using Entidades.Restaurante;
using AccesoDatos.Restaurante;
using LogicaNegocios.Restaurante;
using System.Transactions;
namespace LogicaNegocios.Restaurante {
    public class MesaLogicaNegocios {
        public int Insertar(Mesa mesa) {
            return new MesaAccesoDatos().Insertar(mesa);
        }
        public int Modificar(Mesa mesa) {
            return new MesaAccesoDatos().Modificar(mesa);
        }
        public int Eliminar(Mesa mesa) {
            return new MesaAccesoDatos().Eliminar(mesa);
        }
        public List<Mesa> Consultar(Mesa mesa) {
            return new MesaAccesoDatos().Consultar(mesa);
        }
        public void RegistrarMesa(Mesa mesa, string accion) {
            // Any action code other than "01" leaves the table untouched without error.
            if (accion == "01") {
                // The key lookup and the insert share one transaction, so a failed insert also
                // discards the key assignment.
                using (TransactionScope transactionScope = new TransactionScope()) {
                    UtilidadesLogicaNegocios utilidadesLogicaNegocios = new UtilidadesLogicaNegocios();
                    MesaAccesoDatos mesaAccesoDatos = new MesaAccesoDatos();
                    mesa.IdMesa = new int?(utilidadesLogicaNegocios.ObtenerValorMaximo("Mesa", "IdMesa", "1 = 1"));
                    mesaAccesoDatos.Insertar(mesa);
                    transactionScope.Complete();
                }
            }
        }
    }
}
