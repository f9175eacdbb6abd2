-- Tablas de catálogo, usuarios, inventario, compras y pagos (BelbeFen.PuntoVenta.Entidades).
create table parametro (
    idparametro integer primary key,
    valor varchar(500)
);

create table local (
    idlocal integer primary key,
    nombre varchar(200),
    direccion varchar(500),
    emitefacturaelectronica boolean,
    cuentacorreo varchar(200),
    credenciales varchar(200),
    host varchar(200),
    puerto integer,
    enablessl boolean
);

create table provincia (
    idprovincia integer primary key,
    nombre varchar(100)
);

create table perfil (
    idperfil integer primary key,
    nombre varchar(100)
);

create table usuario (
    login varchar(50) primary key,
    nombre varchar(200)
);

create table usuariolocal (
    login varchar(50) primary key,
    idlocal integer
);

-- AgregarPermisos pone "Permiso = 0": entero 0/1.
create table usuarioperfil (
    login varchar(50) not null,
    idperfil integer not null,
    permiso integer,
    primary key (login, idperfil)
);

create table terminal (
    idterminal integer primary key,
    nombre varchar(100)
);

create table proveedor (
    idproveedor integer primary key,
    nombre varchar(200),
    tipoidentificacion varchar(2),
    identificacion varchar(20),
    correoelectronico varchar(500),
    idprovincia integer,
    idcanton integer,
    iddistrito integer,
    otrassennas varchar(500)
);

create table enviarcorreo (
    idenviarcorreo integer primary key,
    correoelectronico varchar(500)
);

create table item (
    iditem integer primary key,
    codigo varchar(50),
    codigobarras varchar(50),
    nombre varchar(200),
    categoriamenu varchar(10),
    tipoarticulo varchar(2),
    unidadmedida varchar(20),
    cabys varchar(13),
    impuestoporcentaje numeric(18,5),
    costo numeric(18,5),
    utilidad numeric(18,5),
    preciosinimpuesto numeric(18,5),
    precioconimpuesto numeric(18,5),
    esserviciodesalud boolean,
    formafarmaceutica varchar(10),
    registromedicamento varchar(100),
    idproveedor integer,
    codigoproveedor varchar(50),
    existenciaminima numeric(18,5),
    mostrarenmenu boolean,
    estado boolean
);

create table bodegainventario (
    idbodega integer not null,
    iditem integer not null,
    existencias numeric(18,5),
    primary key (idbodega, iditem)
);

create table movimientoinventario (
    idmovimientoinventario integer primary key,
    tipomovimiento varchar(2),
    idproveedor integer,
    idcaja integer,
    fecharegistro timestamp
);

create table movimientoinventarioitem (
    idmovimientoinventarioitem integer primary key,
    idmovimientoinventario integer,
    iditem integer,
    idbodega integer,
    cantidad numeric(18,5)
);

create table compra (
    idcompra integer primary key,
    idcompraanular integer,
    idproveedor integer,
    fecharegistro timestamp,
    codigoactividad varchar(10),
    modopago varchar(2),
    moneda varchar(2),
    tipocambiocompra numeric(18,5),
    clave varchar(50),
    numerocomprobanteelectronico varchar(20),
    tipoconfirmacioncomprobanteelectronico varchar(2),
    totalgravada numeric(18,5),
    totalexento numeric(18,5),
    descuento numeric(18,5),
    impuestos numeric(18,5),
    totalimpuesto1 numeric(18,5),
    totalimpuesto2 numeric(18,5),
    totalimpuesto4 numeric(18,5),
    totalimpuesto13 numeric(18,5),
    total numeric(18,5)
);

create table compraitem (
    idcompra integer not null,
    numerolinea integer not null,
    iditem integer,
    comentario varchar(500),
    codigobarras varchar(50),
    codigobarrasce varchar(50),
    descripcionce varchar(500),
    cabys varchar(13),
    tipoarticulo varchar(2),
    codigoimpuesto varchar(2),
    tarifaimpuesto varchar(2),
    cantidad numeric(18,5),
    costosinimpuesto numeric(18,5),
    nuevocostosinimp numeric(18,5),
    costopromedioconimp numeric(18,5),
    descuentoporcentaje numeric(18,5),
    descuentomonto numeric(18,5),
    subtotal numeric(18,5),
    impuestoporcentaje numeric(18,5),
    impuestomonto numeric(18,5),
    exoneracionporcentaje numeric(18,5),
    total numeric(18,5),
    utilidad numeric(18,5),
    precioitemactualconimp numeric(18,5),
    precioitemnuevoconimp numeric(18,5),
    actualizardatos boolean,
    primary key (idcompra, numerolinea)
);

create table compramediopago (
    idcompramediopago integer primary key,
    idcompra integer,
    idmediopago varchar(2),
    monto numeric(18,5)
);

create table pago (
    idpago integer primary key,
    idproveedor integer,
    fecharegistro timestamp,
    monto numeric(18,5)
);

create table pagomediopago (
    idpagomediopago integer primary key,
    idpago integer,
    idmediopago varchar(2),
    monto numeric(18,5)
);

create table pagocuentaporpagar (
    idpagocuentaporpagar integer primary key,
    idpago integer,
    idcuentaporpagar integer,
    montopagado numeric(18,5)
);

create table cuentaporpagar (
    idcuentaporpagar integer primary key,
    idproveedor integer,
    idcompra integer,
    saldo numeric(18,5)
);

create table cliente (
    idcliente integer primary key,
    nombre varchar(200),
    tipoidentificacion varchar(2),
    identificacion varchar(20),
    correoelectronico varchar(500),
    noenviartiqelec boolean not null default false,
    exento boolean
);

create table caja (
    idcaja integer primary key,
    idterminal integer,
    login varchar(50),
    estado varchar(2)
);
