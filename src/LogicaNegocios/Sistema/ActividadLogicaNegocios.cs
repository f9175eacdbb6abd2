/*
 * Routes activity records to ActividadAccesoDatos, creating a new data-access object per call, and
 * caps the Descripcion length before anything is written. Registrar walks a batch and sends each
 * record, by its Accion code, to Insertar, ModificarEstado or Eliminar, so single calls and batch
 * calls apply the same truncation rule.
 */
using System.Collections.Generic;
using AccesoDatos.Sistema;
using Entidades.Sistema;

namespace LogicaNegocios.Sistema
{
    public class ActividadLogicaNegocios
    {

        public int Insertar(Actividad actividad)
        {
            ActividadAccesoDatos actividadAccesoDatos = new ActividadAccesoDatos();
            // A Descripcion over 99 characters is cut to its first 90, so a 100-character text is
            // stored as 90 characters, while one of 95 is kept whole.
            if (actividad.Descripcion != null && actividad.Descripcion.Length > 99)
            {
                actividad.Descripcion = actividad.Descripcion.Substring(0,90);
            }
            return actividadAccesoDatos.Insertar(actividad); 
        }

        public List<Actividad> Consultar(string codigo)
        {
            return new ActividadAccesoDatos().Consultar(codigo);
        }

        public int ModificarEstado(Actividad actividad)
        {
            return new ActividadAccesoDatos().ModificarEstado(actividad);
        }

        public int Eliminar(string codigo)
        {
            return new ActividadAccesoDatos().Eliminar(codigo);
        }

        public void Registrar(List<Actividad> listaActividades)
        {
            if (listaActividades != null)
            {
                foreach (Actividad actividad in listaActividades)
                {
                    // Truncated here as well, so Insertar's own check then finds at most 90
                    // characters and leaves the text alone.
                    if (actividad.Descripcion != null && actividad.Descripcion.Length > 99)
                    {
                        actividad.Descripcion = actividad.Descripcion.Substring(0, 90);
                    }

                    // A null list does nothing, codes other than "01", "02" and "03" are skipped
                    // silently, and the values each call returns are discarded.
                    if (actividad.Accion == "01"){
                        this.Insertar(actividad);
                    }
                    else if (actividad.Accion == "02") {
                        this.ModificarEstado(actividad);
                    }
                    else if (actividad.Accion == "03"){
                            this.Eliminar(actividad.Codigo);
                    }
                }
            }
        }

    }
}
