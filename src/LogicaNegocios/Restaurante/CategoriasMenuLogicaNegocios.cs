/*
 * Exposes CRUD operations for menu categories as thin pass-throughs, each creating a fresh
 * CategoriasMenuAccesoDatos per call and returning its result unchanged. Registrar chooses among
 * insert, modify and delete from a two-character action code. On insert it first fills in the
 * category key itself.
 */
using System.Collections.Generic;
using Entidades.Restaurante;
using AccesoDatos.Restaurante;
namespace LogicaNegocios.Restaurante {
    public class CategoriasMenuLogicaNegocios {
        public int Insertar(CategoriasMenu categoriasMenu) {
            return new CategoriasMenuAccesoDatos().Insertar(categoriasMenu);
        }
        public int Modificar(CategoriasMenu categoriasMenu) {
            return new CategoriasMenuAccesoDatos().Modificar(categoriasMenu);
        }
        public int Eliminar(CategoriasMenu categoriasMenu) {
            return new CategoriasMenuAccesoDatos().Eliminar(categoriasMenu);
        }
        public List<CategoriasMenu> Consultar(CategoriasMenu categoriasMenu) {
            return new CategoriasMenuAccesoDatos().Consultar(categoriasMenu);
        }
        public CategoriasMenu Obtener(CategoriasMenu categoriasMenu) {
            return new CategoriasMenuAccesoDatos().Obtener(categoriasMenu);
        }
        public void Registrar(CategoriasMenu categoriasMenu, string accion) {
            CategoriasMenuAccesoDatos categoriasMenuAccesoDatos = new CategoriasMenuAccesoDatos();
            // Action codes are compared exactly. "01" inserts, "02" modifies and "03" deletes; any
            // other value, including null, does nothing. The data-access return values are
            // discarded.
            if (accion == "01") {
                UtilidadesLogicaNegocios utilidadesLogicaNegocios = new UtilidadesLogicaNegocios();
                // The key comes from ObtenerValorMaximo over the CategoriaMenu column, formatted
                // with at least two digits. For example, 7 becomes "07" and 123 stays "123".
                categoriasMenu.CategoriaMenu = utilidadesLogicaNegocios.ObtenerValorMaximo("CategoriaMenu", "CategoriaMenu", "1 = 1").ToString("00");
                categoriasMenuAccesoDatos.Insertar(categoriasMenu);
                return;
            }
            if (accion == "02") {
                categoriasMenuAccesoDatos.Modificar(categoriasMenu);
                return;
            }
            if (accion == "03") {
                categoriasMenuAccesoDatos.Eliminar(categoriasMenu);
            }
        }
    }
}
