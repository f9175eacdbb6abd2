-- Filas que el programa necesita para arrancar: cada Parametro que el código lee, con su valor más simple.
insert into parametro (idparametro, valor) values
    (1, '1'),       -- IdLocal del consecutivo de comprobantes (ConsecutivoCE): el Local 1
    (2, 'Caja'),    -- impresora por defecto (si no hay C:\MIRILIX_System\Impresora*.txt) y la del cajón
    (3, '0'),       -- servidor de Hacienda: '1' producción, otro valor pruebas (sandbox)
    (5, '1'),       -- líneas en blanco al final de los tiquetes (se imprimen n+1)
    (11, '0'),      -- '1' tiquete de 58 mm, otro valor 80 mm
    (12, '2'),      -- correo: '2' con el servidor SMTP del Local 1; '1' u otro usa smtp.gmail.com fijo
    (15, '0'),      -- movimiento de dinero: '0' solo abre el cajón, '1' tiquete 58 mm, otro 80 mm
    (28, '0'),      -- '1' imprime los totales con el indicador de factura electrónica
    (33, '0'),      -- '1' imprime la comanda con PrintDocument y el diálogo de Windows Forms
    (36, '0'),      -- '1' actualiza inventario e ítems fuera de la transacción (Suppress)
    (57, '0'),      -- '1' la búsqueda de ítems no distingue mayúsculas
    (62, '0'),      -- '1' no pone receptor en el tiquete si el cliente tiene NoEnviarTiqElec
    (124, '1');     -- líneas en blanco al final de la comanda ESC/POS

-- El Local 1 (Parametro 1): lo leen los tiquetes, las notas de cliente (EmiteFacturaElectronica) y el correo (Parametro 12 = '2').
insert into local (idlocal, nombre, direccion, emitefacturaelectronica, cuentacorreo, credenciales, host, puerto, enablessl)
    values (1, 'Local', 'San José', false, 'facturacion@localhost', '', '127.0.0.1', 25, false);
