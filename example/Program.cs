/*
 * Logs in to the application server named on the command line. Only when ProgramLogin returns 0
 * does it read the server date, write one row to the Empleados provider and read that provider
 * back.
 */
using System;
using KEdDocenBD;

namespace Example
{
    static class Program
    {
        // Argumentos: servidor (host:puerto), servicio, usuario, contraseña.
        static void Main(string[] args)
        {
            KEdDocen kEdDocen = new KEdDocen();
            kEdDocen.Set_Appserver(args[0], args[1]);
            object datosSalida;
            string error;
            // The user and password go in a two-element object array. A failed login returns a
            // non-zero code, and error then holds the server's message.
            int resultado = kEdDocen.ProgramLogin(new object[] { args[2], args[3] }, out datosSalida, out error);
            Console.WriteLine("ProgramLogin: " + resultado + " " + error);
            if (resultado == 0)
            {
                Console.WriteLine("BuscarFechaServidor: " + kEdDocen.BuscarFechaServidor());
                int errores;
                object ownerData = null;
                object parametros = DBNull.Value;
                kEdDocen.AS_ApplyUpdates("Empleados", "1;Ana", 0, out errores, ref ownerData);
                int registros;
                Console.WriteLine("AS_GetRecords: " + kEdDocen.AS_GetRecords("Empleados", -1, out registros, 0, "", ref parametros, ref ownerData));
            }
            kEdDocen.Dispose();
        }
    }
}
