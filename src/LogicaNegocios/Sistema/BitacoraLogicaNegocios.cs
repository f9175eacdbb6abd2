/*
 * Writes audit entries through BitacoraAccesoDatos, either from a Bitacora the caller prepared or
 * by building one around a serialized item and an action string.
 */
using System;
using System.Collections.Generic;
using AccesoDatos.Sistema;
using Entidades.Sistema;

namespace LogicaNegocios.Sistema
{
    public class BitacoraLogicaNegocios
    {
        public int Insertar(Bitacora bitacora)
        {
            return new BitacoraAccesoDatos().Insertar(bitacora);
        }

        public int InsertarBitacoraItem(BelbeFen.PuntoVenta.Entidades.Item item, string accion)
        {
            BitacoraAccesoDatos bitacoraAccesoDatos = new BitacoraAccesoDatos();
            UtilidadesLogicaNegocios utilidadesLogicaNegocios = new UtilidadesLogicaNegocios();

            Bitacora bitacora = new Bitacora();

            // The key is fetched from UtilidadesLogicaNegocios.ObtenerValorMaximo over
            // Bitacora.IdBitacora with an always-true filter before the entry is filled.
            bitacora.IdBitacora = utilidadesLogicaNegocios.ObtenerValorMaximo("Bitacora", "IdBitacora", "1 = 1");
            bitacora.Accion = accion;
            bitacora.Fecha = DateTime.Now;
            bitacora.Usuario = "";

            // The whole item is stored as a JSON string via Newtonsoft.Json, so the entry keeps a
            // snapshot of the item as it is at the moment of the call.
            bitacora.Objeto = Newtonsoft.Json.JsonConvert.SerializeObject(item);

            return bitacoraAccesoDatos.Insertar(bitacora);
        }

        public List<Bitacora> Consultar(Bitacora bitacora)
        {
            return new BitacoraAccesoDatos().Consultar(bitacora);
        }

    }
}
