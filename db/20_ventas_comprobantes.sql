-- Ventas, cobros y comprobantes electrónicos (tablas de BelbeFen.PuntoVenta.Entidades).

create table proforma (
    idproforma integer not null,
    numero integer,
    idmesa integer,
    fecharegsitro timestamp,
    anombre varchar(250),
    estado varchar(250),
    observaciones text,
    subtotal numeric(18,5),
    descuentoporcentaje numeric(18,5),
    descuentomonto numeric(18,5),
    totalimpuestos numeric(18,5),
    montoservicio numeric(18,5),
    total numeric(18,5),
    primary key (idproforma)
);

create table proformaitem (
    idproforma integer not null,
    idproformaitem integer not null,
    numerolinea integer,
    iditem integer,
    estado varchar(250),
    razonanulacion text,
    comentario text,
    observaciones text,
    cantidad numeric(18,5),
    preciosinimpuesto numeric(18,5),
    precioconimpuesto numeric(18,5),
    descuentoporcentaje numeric(18,5),
    descuentomonto numeric(18,5),
    impuestoporcentaje numeric(18,5),
    subtotal numeric(18,5),
    totalimpuestos numeric(18,5),
    total numeric(18,5),
    cobrarservicio boolean,
    esparallevar boolean,
    pendienteimprimir boolean,
    nombreimpresora varchar(250),
    primary key (idproforma, idproformaitem)
);

create table factura (
    idfactura integer not null,
    numero integer,
    numeroorden integer,
    idcliente integer,
    idclientesucursal integer,
    fecharegistro timestamp,
    anombrede varchar(250),
    estado varchar(250),
    estadohacienda varchar(250),
    pedienteenviarhacienda integer,
    numerocomprobanteelectronico varchar(250),
    clave varchar(250),
    tipocomprobanteelectronico varchar(250),
    codigoactividad varchar(250),
    actividadcliente varchar(250),
    modopago varchar(250),
    moneda varchar(250),
    tipocambiocompra numeric(18,5),
    vuelto numeric(18,5),
    totalimpuestosneto numeric(18,5),
    total numeric(18,5),
    idfacturareferencia integer,
    referenciatipodocumento varchar(250),
    referencianumerodocumento varchar(250),
    referenciafecha timestamp,
    referenciacodigoreferencia varchar(250),
    referenciarazon varchar(250),
    primary key (idfactura)
);

create table facturaitem (
    idfactura integer not null,
    numerolinea integer not null,
    iditem integer,
    comentario text,
    descripcionitem varchar(250),
    obaservaciones text,
    tipococina varchar(250),
    categoriamenu varchar(250),
    cabys varchar(250),
    tipoarticulo varchar(250),
    codigoimpuesto varchar(250),
    tarifaimpuesto varchar(250),
    unidadmedida varchar(250),
    codigodescuento varchar(250),
    cantidad numeric(18,5),
    preciosinimpuesto numeric(18,5),
    precioconimpuesto numeric(18,5),
    descuentoporcentaje numeric(18,5),
    descuentomonto numeric(18,5),
    impuestoporcentaje numeric(18,5),
    subtotal numeric(18,5),
    totalimpuestos numeric(18,5),
    total numeric(18,5),
    tipoexoneracion varchar(250),
    exoneracionnumero varchar(250),
    exoneracioninstitucion varchar(250),
    exoneracionfechaemision timestamp,
    exoneracionporcentaje numeric(18,5),
    exoneracionmonto numeric(18,5),
    exoneracionarticulo numeric(18,5),
    exoneracioninciso numeric(18,5),
    primary key (idfactura, numerolinea)
);

create table facturamediopago (
    idfactura integer not null,
    idmediopago varchar(250) not null,
    monto numeric(18,5),
    primary key (idfactura, idmediopago)
);

create table cobro (
    idcobro integer not null,
    idcliente integer,
    idcaja integer,
    fecharegistro timestamp,
    monto numeric(18,5),
    vuelto numeric(18,5),
    saldototal numeric(18,5),
    estado varchar(250),
    primary key (idcobro)
);

create table cobrocuentaporcobrar (
    idcobrocuentaporcobrar integer not null,
    idcobro integer,
    idcuentaporcobrar integer,
    saldoinicial numeric(18,5),
    montocobrado numeric(18,5),
    saldofinal numeric(18,5),
    primary key (idcobrocuentaporcobrar)
);

create table cobromediopago (
    idcobromediopago integer not null,
    idcobro integer,
    fechapago timestamp,
    idmediopago varchar(250),
    numerocheque varchar(250),
    ultimos4digitos varchar(250),
    comprobante varchar(250),
    monto numeric(18,5),
    primary key (idcobromediopago)
);

create table cuentaporcobrar (
    idcuentaporcobrar integer not null,
    idfactura integer,
    saldo numeric(18,5),
    estado varchar(250),
    primary key (idcuentaporcobrar)
);

create table movimientodinero (
    idmovientodinero integer not null,
    idcaja integer,
    idfactura integer,
    fecharegistro timestamp,
    tipomovimientodinero varchar(250),
    monto numeric(18,5),
    motivo text,
    primary key (idmovientodinero)
);

create table notacliente (
    idnotacliente integer not null,
    idfactura integer,
    idcliente integer,
    idemisorce integer,
    fecharegistro timestamp,
    estado varchar(250),
    estadohacienda varchar(250),
    pedienteenviarhacienda integer,
    tipocomprobanteelectronico varchar(250),
    numerocomprobanteelectronico varchar(250),
    clave varchar(250),
    informacionreferenciatipodocumento varchar(250),
    informacionreferenciacodigo varchar(250),
    modopago varchar(250),
    observaciones text,
    total numeric(18,5),
    primary key (idnotacliente)
);

create table notaclienteitem (
    idnotacliente integer not null,
    numerolinea integer not null,
    idfactura integer,
    iditem integer,
    idbodega integer,
    cabys varchar(250),
    comentario text,
    cantidad numeric(18,5),
    preciosinimpuesto numeric(18,5),
    precioconimpuesto numeric(18,5),
    descuentoporcentaje numeric(18,5),
    descuentomonto numeric(18,5),
    impuestoporcentaje numeric(18,5),
    impuestoporcentajeneto numeric(18,5),
    subtotal numeric(18,5),
    totalimpuestos numeric(18,5),
    exoneracionmonto numeric(18,5),
    impuestoneto numeric(18,5),
    total numeric(18,5),
    primary key (idnotacliente, numerolinea)
);

create table comprobanteelectronico (
    idcomprobanteelectronico integer not null,
    tipocomprobante varchar(250),
    idemitio varchar(250),
    idemisorce integer,
    fecha timestamp,
    estado varchar(250),
    clave varchar(250),
    numeroconsecutivo varchar(250),
    xml text,
    xmlrespuesta text,
    subidodropbox boolean,
    primary key (idcomprobanteelectronico)
);

create table emisorfacturaelectronica (
    idemisorfacturaelectronica integer not null,
    tipoidentificacion varchar(250),
    identificacion varchar(250),
    nombrecomercial varchar(250),
    idprovincia integer,
    idcanton integer,
    iddistrito integer,
    otrassennas text,
    telefono integer,
    correoelectronico varchar(250),
    codigoactividad varchar(250),
    usuarioatv varchar(250),
    contrasenna varchar(250),
    llavecriptograficaatv bytea,
    pin varchar(250),
    primary key (idemisorfacturaelectronica)
);

create table confirmacioncomprobanteelectronico (
    idconfirmacioncomprobanteelectronico integer not null,
    clave varchar(250),
    numeroconsecutivo varchar(250),
    tipocomprobante varchar(250),
    fechaemision timestamp,
    fechaderegistro timestamp,
    identificacionproveedor varchar(250),
    nombreproveedor varchar(250),
    receptortipoidentificacion varchar(250),
    receptoridentificacion varchar(250),
    receptoridentificacionextranjero varchar(250),
    tipoaccion varchar(250),
    tipoconfirmacioncomprobanteelectronico varchar(250),
    codigoactividad varchar(250),
    condicionimpuesto varchar(250),
    subtipo varchar(250),
    esdeotroreceptor boolean,
    pendientederevisar integer,
    urlreceptor text,
    idcomprobanteelectronico integer,
    codigomoneda varchar(250),
    tipocambio numeric(18,5),
    totalgravado numeric(18,5),
    totalexento numeric(18,5),
    totaldescuentos numeric(18,5),
    totalimpuesto numeric(18,5),
    totalimpuesto1 numeric(18,5),
    totalimpuesto2 numeric(18,5),
    totalimpuesto4 numeric(18,5),
    totalimpuesto13 numeric(18,5),
    totalcomprobante numeric(18,5),
    primary key (idconfirmacioncomprobanteelectronico)
);

create table confirmacioncomprobanteelectronicodetalle (
    idconfirmacioncomprobanteelectronico integer not null,
    idconfirmacioncomprobanteelectronicodetalle integer not null,
    numerolinea integer,
    codigo varchar(250),
    comentario text,
    cantidad numeric(18,5),
    impuestoporcentaje numeric(18,5),
    subtotal numeric(18,5),
    montototallinea numeric(18,5),
    primary key (idconfirmacioncomprobanteelectronico, idconfirmacioncomprobanteelectronicodetalle)
);

create table consecutivocomprobanteelectronico (
    idlocal integer not null,
    idterminal integer not null,
    tipocomprobante integer not null,
    consecutivo integer,
    primary key (idlocal, idterminal, tipocomprobante)
);
