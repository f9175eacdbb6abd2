/*
 * Gives terminal (Terminal) records the same pass-through layer as the other entities, with each
 * method building a fresh TerminalAccesoDatos. RegistrarTerminal dispatches on an action code and,
 * for inserts, fills IdTerminal from ObtenerValorMaximo before writing, so callers on that path
 * need not supply a key.
 */
using System.Collections.Generic;
using BelbeFen.PuntoVenta.Entidades;
using System.Transactions;
using BelbeFen.PuntoVenta.AccesoDatos;
using LogicaNegocios;

namespace BelbeFen.PuntoVenta.LogicaNegocio
{
    public class TerminalLogicaNegocio
    {
        #region Métodos de llamado a la Capa de Acceso a Datos

        public bool Existe(Terminal terminal)
        {
            TerminalAccesoDatos terminalAccesoDatos = new TerminalAccesoDatos();
            return terminalAccesoDatos.Existe(terminal);
        }

        public int Insertar(Terminal terminal)
        {
            TerminalAccesoDatos terminalAccesoDatos = new TerminalAccesoDatos();
            return terminalAccesoDatos.Insertar(terminal);
        }

        public int Modificar(Terminal terminal)
        {
            TerminalAccesoDatos terminalAccesoDatos = new TerminalAccesoDatos();
            return terminalAccesoDatos.Modificar(terminal);
        }

        public int Eliminar(Terminal terminal)
        {
            TerminalAccesoDatos terminalAccesoDatos = new TerminalAccesoDatos();
            return terminalAccesoDatos.Eliminar(terminal);
        }

        public Terminal Obtener(Terminal terminal)
        {
            TerminalAccesoDatos terminalAccesoDatos = new TerminalAccesoDatos();
            return terminalAccesoDatos.Obtener(terminal);
        }

        public List<Terminal> ObtenerTodos()
        {
            TerminalAccesoDatos terminalAccesoDatos = new TerminalAccesoDatos();
            return terminalAccesoDatos.ObtenerTodos();
        }

        public List<Terminal> Consultar(Terminal terminal)
        {
            TerminalAccesoDatos terminalAccesoDatos = new TerminalAccesoDatos();
            return terminalAccesoDatos.Consultar(terminal);
        }

        #endregion

        #region Métodos

        /// <summary>
        /// Accepts "01" (insert), "02" (modify) and "03" (delete); other codes fall through and
        /// nothing is written. The key lookup and the insert are made as two separate calls, with
        /// no transaction scope around them.
        /// </summary>
        public void RegistrarTerminal(Terminal terminal, string accion)
        {
            TerminalAccesoDatos terminalAccesoDatos = new TerminalAccesoDatos();

            if (accion == "01")
            {
                UtilidadesLogicaNegocios utilidadesLogicaNegocios = new UtilidadesLogicaNegocios();
                // The table "Terminal", the column "IdTerminal" and the always-true condition "1 =
                // 1" are passed as strings, and the returned value becomes the new terminal's key.
                terminal.IdTerminal = utilidadesLogicaNegocios.ObtenerValorMaximo("Terminal", "IdTerminal", "1 = 1");
                terminalAccesoDatos.Insertar(terminal);
            }
            else if (accion == "02")
                terminalAccesoDatos.Modificar(terminal);
            else if (accion == "03")
                terminalAccesoDatos.Eliminar(terminal);
        }

        #endregion
    }
}
