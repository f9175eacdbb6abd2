using Xunit;

// Las pruebas comparten una base de datos: corren una tras otra.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
