/*
 * Manages a client's activity records by passing them to ActividadClienteAccesoDatos and
 * shortening long descriptions before writes. Reading converts codes that have no dot through
 * Utilidades.ObtenerActividad_CIIU_4 and writes each converted code back to the ActividadCliente
 * table. Registrar applies a batch by routing each item's action code to insert, modify or delete,
 * and it inserts only after checking through Consultar that the activity is not already stored.
 */
#region

using System;
using System.Collections.Generic;
using AccesoDatos.Sistema;
using Comun;
using Entidades.Sistema;

#endregion

namespace LogicaNegocios.Sistema
{
    public class ActividadClienteLogicaNegocios
    {
        public int Insertar(ActividadCliente actividadCliente)
        {
            ActividadClienteAccesoDatos actividadClienteDatos = new ActividadClienteAccesoDatos();

            // Descriptions over 99 characters are cut to their first 90: 120 characters become 90,
            // while 95 stay as they are.
            if (actividadCliente.Descripcion.Length > 99)
            {
                actividadCliente.Descripcion = actividadCliente.Descripcion.Substring(0, 90);
            }

            return actividadClienteDatos.Insertar(actividadCliente);
        }

        public List<ActividadCliente> Consultar(int? idCliente, string codigo)
        {
            ActividadClienteAccesoDatos actividadClienteDatos = new ActividadClienteAccesoDatos();
            List<ActividadCliente> actividades = actividadClienteDatos.Consultar(idCliente, codigo);
            foreach (ActividadCliente actividadCliente in actividades)
            {
                try
                {
                    // Codes that already contain a dot are left unchanged, and only codes without
                    // a dot are converted.
                    if (actividadCliente.Codigo != null && !actividadCliente.Codigo.Contains("."))
                    {
                        var codigoOriginal = actividadCliente.Codigo;
                        var codigoCiiu4 = Utilidades.ObtenerActividad_CIIU_4(actividadCliente.Codigo);
                        // A null or empty result keeps the code as read. Single quotes are doubled
                        // below because the values are spliced into SQL text.
                        if (!String.IsNullOrEmpty(codigoCiiu4))
                        {
                            actividadCliente.Codigo = codigoCiiu4;

                            UtilidadesLogicaNegocios utilidades = new UtilidadesLogicaNegocios();
                            utilidades.ActualizarCampo("ActividadCliente",
                                                           "Codigo='" + actividadCliente.Codigo.Replace("'", "''") + "'",
                                                           "Codigo = '" + codigoOriginal.Replace("'", "''") + "' and IdCliente = " + actividadCliente.IdCliente);
                        }
                    }
                }
                catch (Exception)
                {
                }
             }
            
            return actividades;
        }

        public int ModificarEstado(ActividadCliente actividadCliente)
        {
            ActividadClienteAccesoDatos actividadClienteDatos = new ActividadClienteAccesoDatos();
            // Same truncation as Insertar, keeping the first 90 characters of any description over
            // 99.
            if (actividadCliente.Descripcion.Length > 99)
            {
                actividadCliente.Descripcion = actividadCliente.Descripcion.Substring(0, 90);
            }
            return actividadClienteDatos.Modificar(actividadCliente);
        }

        public int Eliminar(int idCliente, string codigo)
        {
            ActividadClienteAccesoDatos actividadClienteDatos = new ActividadClienteAccesoDatos();
            return actividadClienteDatos.Eliminar(idCliente, codigo);
        }

        public void Registrar(List<ActividadCliente> listaActividades)
        {
            if (listaActividades != null)
            {
                foreach (ActividadCliente actividadCliente in listaActividades)
                {
                    // Items with no IdCliente are skipped, and so are action codes other than
                    // "01", "02" and "03".
                    if (actividadCliente.IdCliente != null) {
                        if (actividadCliente.Accion == "01")
                        {
                            // This lookup can itself rewrite stored codes, so the match is made
                            // against the converted code.
                            if (Consultar(actividadCliente.IdCliente.Value, actividadCliente.Codigo).Count == 0)
                            {
                                Insertar(actividadCliente);
                            }
                        }
                        else if (actividadCliente.Accion == "02")
                        {
                            ModificarEstado(actividadCliente);
                        }
                        else if (actividadCliente.Accion == "03")
                        {
                            Eliminar(actividadCliente.IdCliente.Value, actividadCliente.Codigo);
                        }
                    }
                }
            }
        }
    }
}
