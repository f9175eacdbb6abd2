-- Tablas de los espacios Entidades, Entidades.Sistema, Entidades.Restaurante y Entidades.Ventas.
create table detalledescuentocliente (
    iddetalledescuentocliente integer primary key,
    idcliente integer,
    tipodescuento varchar(10)
);

create table actividad (
    codigo varchar(20) primary key,
    descripcion varchar(100),
    estado varchar(10)
);

create table actividadcliente (
    idcliente integer not null,
    codigo varchar(20) not null,
    descripcion varchar(100),
    primary key (idcliente, codigo)
);

create table bitacora (
    idbitacora integer primary key,
    accion varchar(10),
    fecha timestamp,
    usuario varchar(50),
    objeto text
);

create table categoriasmenu (
    categoriamenu varchar(10) primary key,
    imprimirenpedido boolean
);
-- ObtenerValorMaximo("CategoriaMenu", "CategoriaMenu", ...) lee el código de dos cifras como número.
create view categoriamenu as select cast(categoriamenu as integer) as categoriamenu from categoriasmenu;

create table itemreceta (
    iditemreceta integer primary key,
    iditem integer,
    iditemhijo integer
);

create table mesa (
    idmesa integer primary key,
    numero integer,
    tipomesa varchar(10)
);

create table ubicacionmesa (
    idubicacionmesa integer primary key,
    descripcion varchar(100)
);

create table clientesucursal (
    idclientesucursal integer primary key,
    idcliente integer,
    estado boolean,
    nombre varchar(150),
    correoelectronico varchar(200)
);

create table clientesucursalitem (
    idclientesucursalitem integer primary key,
    idclientesucursal integer,
    iditem integer
);

create table itemrecetaintercambiable (
    iditemrecetaintercambiable integer primary key,
    iditemreceta integer,
    iditemintercambiable integer
);

create table facturaitemreceta (
    idfacturaitemreceta integer primary key,
    idfactura integer,
    numerolineapadre integer,
    iditempadre integer,
    iditemhijo integer,
    cantidad numeric(18,5)
);

create table proformaitemreceta (
    idproformaitemreceta integer primary key,
    iditempadre integer,
    idproformaitem integer,
    idproformapadre integer,
    numerolineapadre integer
);

create table orden (
    idorden integer primary key,
    idfactura integer,
    estado varchar(10),
    prioridaddescripcion varchar(100)
);

create table ordenitem (
    idorden integer not null,
    idfactura integer not null,
    numerolinea integer not null,
    primary key (idorden, idfactura, numerolinea)
);
