using System;

namespace AccesoDatos
{
    public class UtilidadesAccesoDatos
    {
        /// <summary>MAX(campo)+1 de las filas de tabla que cumplen where; 1 si no hay ninguna.</summary>
        public int ObtenerValorMaximo(string tabla, string campo, string where)
        {
            return Convert.ToInt32(Sql.Escalar("select coalesce(max(" + campo + "), 0) + 1 from " + tabla + " where " + where));
        }

        public int ObtenerValorMaximoNube(string tabla, string campo, string where)
        {
            return Convert.ToInt32(Sql.EscalarEn("Nube", "select coalesce(max(" + campo + "), 0) + 1 from " + tabla + " where " + where));
        }

        /// <summary>UPDATE tabla SET campo WHERE where; devuelve las filas cambiadas.</summary>
        public int ActualizarCampo(string tabla, string campo, string where)
        {
            return Sql.Ejecutar("update " + tabla + " set " + campo + " where " + where);
        }
    }
}
