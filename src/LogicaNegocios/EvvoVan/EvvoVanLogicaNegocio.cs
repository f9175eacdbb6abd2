/*
 * Declares a class exposing one parameterless public method, EnviarListaVentas, returning nothing.
 */
namespace LogicaNegocios.EvvoVan {
    public class EvvoVanLogicaNegocio {
        public void EnviarListaVentas() {
        }
    }
}
