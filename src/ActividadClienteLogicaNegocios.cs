/*
 * Business rules for client activities: descriptions are shortened before inserts and updates
 * reach the data-access class, and codes are reformatted when activities are read. Registrar
 * applies a batch by each record's Accion, calling Insertar, ModificarEstado or Eliminar. Before
 * an insert it calls Consultar, so it skips codes the client already has.
 */
using System.Collections.Generic;
using AccesoDatos.Sistema;
using LogicaNegocios;
using Entidades.Sistema;


/// <summary>
/// Clase de Logica de negocios para la Entidad ActividadCliente
/// </summary>
public class ActividadClienteLogicaNegocios
{

    public int Insertar(ActividadCliente actividadCliente)
    {
        ActividadClienteAccesoDatos actividadClienteAccesoDatos = new ActividadClienteAccesoDatos();
        // Descriptions longer than 99 characters are cut to their first 90, so 120 characters
        // become 90 while 99 are kept. A null Descripcion throws here.
        if (actividadCliente.Descripcion.Length > 99)
        {
            actividadCliente.Descripcion = actividadCliente.Descripcion.Substring(0, 90);
        }
        return actividadClienteAccesoDatos.Insertar(actividadCliente);
    }
    public List<ActividadCliente> Consultar(int? idCliente, string codigo)
    {
        List<ActividadCliente> actividadCliente = new ActividadClienteAccesoDatos().Consultar(idCliente, codigo);

        foreach (ActividadCliente cl in actividadCliente)
        {
            try
            {
                // Codes already containing a dot are left alone. Others are converted, and only a
                // non-empty result replaces the code in memory and in the stored row for that
                // client and old code.
                if (cl.Codigo != null && !cl.Codigo.Contains("."))
                {
                    string codigo_sin_formato = cl.Codigo;
                    string codigoCiiu4 = Comun.Utilidades.ObtenerActividad_CIIU_4(cl.Codigo);
                    if (!string.IsNullOrEmpty(codigoCiiu4))
                    {
                        cl.Codigo = codigoCiiu4;
                        UtilidadesLogicaNegocios utilidades = new UtilidadesLogicaNegocios();
                        // Single quotes are doubled so each value stays inside its SQL string
                        // literal.
                        utilidades.ActualizarCampo("ActividadCliente", "Codigo='" + cl.Codigo.Replace("'", "''") + "'", "Codigo = '" + codigo_sin_formato.Replace("'", "''") + "' and IdCliente = " + cl.IdCliente.ToString());
                    }
                }
            }
            catch (System.Exception)
            {
            }
        }
        return actividadCliente;
    }

    public int ModificarEstado(ActividadCliente actividadCliente)
    {
        ActividadClienteAccesoDatos actividadClienteAccesoDatos = new ActividadClienteAccesoDatos();
        if (actividadCliente.Descripcion.Length > 99)
        {
            actividadCliente.Descripcion = actividadCliente.Descripcion.Substring(0, 90);
        }
        return actividadClienteAccesoDatos.Modificar(actividadCliente);
    }
    public int Eliminar(int idCliente, string codigo)
    {
        ActividadClienteAccesoDatos actividadClienteAccesoDatos = new ActividadClienteAccesoDatos();
        return actividadClienteAccesoDatos.Eliminar(idCliente, codigo);
    }

    public void Registrar(List<ActividadCliente> listaActividades)
    {
        if (listaActividades != null )
        {
            foreach (ActividadCliente o in listaActividades)
            {
                // Records without a client id, or with an Accion other than "01", "02" or "03",
                // are skipped.
                if (o.IdCliente.HasValue)
                {
                    if (o.Accion == "01")
                    {
                        if (Consultar(o.IdCliente.Value, o.Codigo).Count == 0)
                        {
                            Insertar(o);
                        }
                    }
                    else if (o.Accion == "02")
                    {
                        ModificarEstado(o);
                    }
                    else if (o.Accion == "03")
                    {
                        Eliminar(o.IdCliente.Value, o.Codigo);
                    }
                }
            }
        }
    }

}
