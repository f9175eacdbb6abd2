/*
 * Lists table locations by passing the filter entity straight to UbicacionMesaAccesoDatos and
 * returning its result.
 */
using System.Collections.Generic;
using Entidades.Restaurante;
using AccesoDatos.Restaurante;
namespace LogicaNegocios.Restaurante {
    public class UbicacionMesaLogicaNegocios {
        public List<UbicacionMesa> Consultar(UbicacionMesa ubicacionMesa) {
            return new UbicacionMesaAccesoDatos().Consultar(ubicacionMesa);
        }
    }
}
