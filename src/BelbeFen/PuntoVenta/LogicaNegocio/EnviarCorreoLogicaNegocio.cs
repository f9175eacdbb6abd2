using System.Collections.Generic;
using BelbeFen.PuntoVenta.AccesoDatos;
using BelbeFen.PuntoVenta.Entidades;
using System.Transactions;

namespace BelbeFen.PuntoVenta.LogicaNegocio
{
    public class EnviarCorreoLogicaNegocio
    {
        /// <summary>
        /// Metodo para consultar si un EnviarCorreo ya fue creado
        /// </summary>
        /// <param name="enviarCorreo">Parametro tipo EnviarCorreo</param>
        /// <returns>True si existe, false si no existe</returns>
        public bool Existe(EnviarCorreo enviarCorreo)
        {
            return new EnviarCorreoAccesoDatos().Existe(enviarCorreo);
        }

        /// <summary>
        /// Metodo para insertar un registro de EnviarCorreo
        /// </summary>
        /// <param name="enviarCorreo">Requiere parametro</param>
        /// <returns>Retorna el resultado de la insercion</returns>
        public int Insertar(EnviarCorreo enviarCorreo)
        {
            return new EnviarCorreoAccesoDatos().Insertar(enviarCorreo);
        }

        /// <summary>
        /// Metodo para modificar un registro de EnviarCorreo
        /// </summary>
        /// <param name="enviarCorreo">Requiere parametro</param>
        /// <returns>Retorna numero de filas afectadas</returns>
        public int Modificar(EnviarCorreo enviarCorreo)
        {
            return new EnviarCorreoAccesoDatos().Modificar(enviarCorreo);
        }

        /// <summary>
        /// Metodo para eliminar un registro de EnviarCorreo
        /// </summary>
        /// <param name="enviarCorreo">Requiere parametro</param>
        /// <returns>Retorna numero de filas afectadas</returns>
        public int Eliminar(EnviarCorreo enviarCorreo)
        {
            return new EnviarCorreoAccesoDatos().Eliminar(enviarCorreo); 
        }

        /// <summary>
        /// Metodo para obtener un registro de EnviarCorreo
        /// </summary>
        /// <param name="enviarCorreo">Requiere parametro</param>
        /// <returns>Retorna Una entidad</returns>
        public EnviarCorreo Obtener(EnviarCorreo enviarCorreo)
        {
            return new EnviarCorreoAccesoDatos().Obtener(enviarCorreo);
        }

        /// <summary>
        /// Metodo para obtener todos los registros de EnviarCorreo
        /// </summary>
        /// <returns>Lista de EnviarCorreos</returns>
        public List<EnviarCorreo> ObtenerTodos()
        {
            return new EnviarCorreoAccesoDatos().ObtenerTodos(); 
        }

        /// <summary>
        /// Metodo para obtener los registros de EnviarCorreo a partir de un parametro
        /// </summary>
        /// <param name="enviarCorreo">Requiere parametro</param>
        /// <returns>Lista de EnviarCorreos</returns>
        public List<EnviarCorreo> Consultar(EnviarCorreo enviarCorreo)
        {
            return new EnviarCorreoAccesoDatos().Consultar(enviarCorreo); 
        }

      

    }
}
