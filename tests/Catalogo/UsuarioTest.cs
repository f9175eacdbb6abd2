using System;
using System.Collections.Generic;
using System.Linq;
using BelbeFen.PuntoVenta.Entidades;
using BelbeFen.PuntoVenta.LogicaNegocio;
using Xunit;

namespace PuntoVenta.Tests
{
    public class UsuarioTest
    {
        /// <summary>
        /// Every profile built here has Permiso set to true.
        /// </summary>
        static List<UsuarioPerfil> Perfiles(string login, params int[] ids)
        {
            return ids.Select(i => new UsuarioPerfil { Login = login, IdPerfil = i, Permiso = true }).ToList();
        }

        /// <summary>
        /// Only profiles with Permiso true are returned, sorted so the comparison ignores storage
        /// order.
        /// </summary>
        static int[] Permitidos(string login)
        {
            return new UsuarioPerfilLogicaNegocio().Consultar(new UsuarioPerfil { Login = login, Permiso = true }).Select(p => p.IdPerfil.Value).OrderBy(i => i).ToArray();
        }

        [Fact]
        public void RegistrarUsuarioGuardaSusPerfilesYLosReemplaza()
        {
            var usuarios = new UsuarioLogicaNegocio();
            // The apostrophe in the login must be stored and read back unchanged.
            string login = Ayuda.Unico("o'"), otro = Ayuda.Unico("u");
            usuarios.RegistrarUsuario(new Usuario { Login = login, Nombre = "Ana", ListaUsuarioPerfil = Perfiles(login, 1, 2) }, "01");
            usuarios.RegistrarUsuario(new Usuario { Login = otro, Nombre = "Luis", ListaUsuarioPerfil = Perfiles(otro, 2) }, "01");
            Assert.Equal("Ana", usuarios.Obtener(new Usuario { Login = login }).Nombre);
            Assert.Equal(new[] { 1, 2 }, Permitidos(login));

            usuarios.RegistrarUsuario(new Usuario { Login = login, Nombre = "Ana Mora", ListaUsuarioPerfil = Perfiles(login, 1, 3) }, "02");
            Assert.Equal("Ana Mora", usuarios.Obtener(new Usuario { Login = login }).Nombre);
            Assert.Equal(new[] { 1, 3 }, Permitidos(login));
            // The dropped profile 2 is kept as a row with Permiso false rather than deleted.
            Assert.False(new UsuarioPerfilLogicaNegocio().Obtener(new UsuarioPerfil { Login = login, IdPerfil = 2 }).Permiso);
            // Replacing one user's profiles leaves the other user's untouched.
            Assert.Equal(new[] { 2 }, Permitidos(otro));

            usuarios.RegistrarUsuario(new Usuario { Login = login }, "03");
            Assert.Null(usuarios.Obtener(new Usuario { Login = login }));
        }

        [Fact]
        public void RegistrarUsuarioNoGuardaNadaSiFallaUnPerfil()
        {
            var usuarios = new UsuarioLogicaNegocio();
            string login = Ayuda.Unico("u");
            var lista = Perfiles(login, 1);
            // This profile has no IdPerfil, so registration must fail.
            lista.Add(new UsuarioPerfil { Login = login, Permiso = true });
            Assert.ThrowsAny<Exception>(() => usuarios.RegistrarUsuario(new Usuario { Login = login, Nombre = "X", ListaUsuarioPerfil = lista }, "01"));
            // All or nothing: neither the user nor its first, valid profile may remain.
            Assert.Null(usuarios.Obtener(new Usuario { Login = login }));
            Assert.Empty(new UsuarioPerfilLogicaNegocio().Consultar(new UsuarioPerfil { Login = login }));
        }
    }
}
