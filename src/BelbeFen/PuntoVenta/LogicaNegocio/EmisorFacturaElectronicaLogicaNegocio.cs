using System;
using System.Collections.Generic;
using BelbeFen.PuntoVenta.AccesoDatos;
using BelbeFen.PuntoVenta.Entidades; 
using System.Transactions;


namespace BelbeFen.PuntoVenta.LogicaNegocio
{
    public  class EmisorFacturaElectronicaLogicaNegocio
    {
        /// <summary>
        /// Metodo para consultar si un emisor de factura electronica ya fue creado
        /// </summary>
        /// <param name="emisorFacturaElectronica">Parametro tipo EmisorFacturaElectronica</param>
        /// <returns>True si existe, false si no existe</returns>
        public bool Existe(EmisorFacturaElectronica emisorFacturaElectronica)
        {
            return (new EmisorFacturaElectronicaAccesoDatos()).Existe(emisorFacturaElectronica);
        }

        /// <summary>
        /// Metodo para insertar un emisor de factura electronica y registrar sus actividades
        /// </summary>
        /// <param name="emisorFacturaElectronica">Requiere parametro</param>
        /// <returns>Retorna el resultado de la insercion</returns>
        public int Insertar(EmisorFacturaElectronica emisorFacturaElectronica)
        {
            int result = 0;
            EmisorFacturaElectronicaAccesoDatos emisorFacturaElectronicaAccesoDatos = new EmisorFacturaElectronicaAccesoDatos();
            LogicaNegocios.Sistema.ActividadLogicaNegocios actividadLogicaNegocios = new LogicaNegocios.Sistema.ActividadLogicaNegocios();
            // The insert and the activity registration commit together. If Registrar throws,
            // Complete is skipped, and disposing the scope rolls back the insert.
            using (TransactionScope scope = new TransactionScope())
            {               
                result = emisorFacturaElectronicaAccesoDatos.Insertar(emisorFacturaElectronica);
                actividadLogicaNegocios.Registrar(emisorFacturaElectronica.ListaActividades);
                // Complete must stay last; any step added after it runs outside the commit
                // decision.
                scope.Complete();
            }
            return result;
        }

        /// <summary>
        /// Metodo para modificar un emisor de factura electronica y registrar sus actividades
        /// </summary>
        /// <param name="emisorFacturaElectronica">Requiere parametro</param>
        /// <returns>Retorna numero de filas afectadas</returns>
        public int Modificar(EmisorFacturaElectronica emisorFacturaElectronica)
        {
            int result = 0;
            EmisorFacturaElectronicaAccesoDatos emisorFacturaElectronicaAccesoDatos = new EmisorFacturaElectronicaAccesoDatos();
            LogicaNegocios.Sistema.ActividadLogicaNegocios actividadLogicaNegocios = new LogicaNegocios.Sistema.ActividadLogicaNegocios();
            // The update and its activity registration are atomic, as in Insertar.
            using (TransactionScope scope = new TransactionScope())
            {
                result = emisorFacturaElectronicaAccesoDatos.Modificar(emisorFacturaElectronica);
                actividadLogicaNegocios.Registrar(emisorFacturaElectronica.ListaActividades);
                scope.Complete();
            }
            return result;
        }

        /// <summary>
        /// Metodo para eliminar un emisor de factura electronica
        /// </summary>
        /// <param name="emisorFacturaElectronica">Requiere parametro</param>
        /// <returns>Retorna numero de filas afectadas</returns>
        public int Eliminar(EmisorFacturaElectronica emisorFacturaElectronica)
        {
            // Unlike Insertar and Modificar, deletion registers no activities and opens no
            // transaction.
            return (new EmisorFacturaElectronicaAccesoDatos()).Eliminar(emisorFacturaElectronica);
        }

        /// <summary>
        /// Metodo para obtener un emisor de factura electronica, actualizando su codigo de actividad si hace falta
        /// </summary>
        /// <param name="emisorFacturaElectronica">Requiere parametro</param>
        /// <returns>Retorna Una entidad</returns>
        public EmisorFacturaElectronica Obtener(EmisorFacturaElectronica emisorFacturaElectronica)
        {
            EmisorFacturaElectronica emisorFacturaElectronicaObtenda = (new EmisorFacturaElectronicaAccesoDatos()).Obtener(emisorFacturaElectronica);
            // Any exception here is swallowed so a failed conversion or update never stops the
            // read. That includes a null result from the data layer, in which case null is
            // returned.
            try
            {
                // A missing or dotless activity code is the only case that gets converted; codes
                // that already contain a dot are returned untouched. If the lookup returns null or
                // empty, the stored value is kept.
                if (emisorFacturaElectronicaObtenda.CodigoActividad != null && !emisorFacturaElectronicaObtenda.CodigoActividad.Contains("."))
                {
                    string resultado = Comun.Utilidades.ObtenerActividad_CIIU_4(emisorFacturaElectronicaObtenda.CodigoActividad);
                    if (!string.IsNullOrEmpty(resultado))
                    {
                        // The in-memory entity is changed before the update runs, so a failed
                        // update still returns the converted code.
                        emisorFacturaElectronicaObtenda.CodigoActividad = resultado;
                        LogicaNegocios.UtilidadesLogicaNegocios u = new LogicaNegocios.UtilidadesLogicaNegocios();
                        // Single quotes are doubled because the value is concatenated into a
                        // quoted SQL text literal.
                        string valores = "CodigoActividad='" + emisorFacturaElectronicaObtenda.CodigoActividad.Replace("'", "''") + "'";
                        // The criterion uses only the numeric identifier, so the update touches
                        // just this emitter's row.
                        string criterio = "IdEmisorFacturaElectronica = " + emisorFacturaElectronicaObtenda.IdEmisorFacturaElectronica.ToString() + "";
                        u.ActualizarCampo("EmisorFacturaElectronica", valores, criterio);
                    }
                }
            }
            catch(Exception)
            {
            }
            return emisorFacturaElectronicaObtenda;
        }

        /// <summary>
        /// Metodo para obtener todos los registros de emisores de factura electronica
        /// </summary>
        /// <returns>Lista de emisores</returns>
        public  List<EmisorFacturaElectronica> ObtenerTodos()
        {
            return (new EmisorFacturaElectronicaAccesoDatos()).ObtenerTodos();
        }

        /// <summary>
        /// Metodo para obtener los registros de emisores de factura electronica a partir de un parametro
        /// </summary>
        /// <param name="emisorFacturaElectronica">Requiere parametro</param>
        /// <returns>Lista de emisores</returns>
        public List<EmisorFacturaElectronica> Consultar(EmisorFacturaElectronica emisorFacturaElectronica)
        {
            return (new EmisorFacturaElectronicaAccesoDatos()).Consultar(emisorFacturaElectronica);            
        }

        public EmisorFacturaElectronica ObtenerEmisorMobile(int idEmisorFacturaElectronica)
        {
            return (new EmisorFacturaElectronicaAccesoDatos()).ObtenerEmisorMobile(idEmisorFacturaElectronica);
        }       
    }
}
