// Plays the Delphi client's part: it creates KNmSuper as the client does by its ProgId, and calls it.
// Usage: dotnet run --project examples/KNmSuperClient -- SERVER PORT USER PASSWORD
using System;
using KNmSuperBD;

namespace KNmSuperClient
{
    class Program
    {
        static void Main(string[] args)
        {
            KNmSuper super = new KNmSuper();
            super.Set_Appserver(args[0], args[1]);
            object dataOut;
            string txtError;
            // A return of 1 means the login failed and txtError says why, so the program stops
            // there.
            if (super.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out txtError) == 1)
            {
                Console.WriteLine(txtError);
                return;
            }

            int errorCount, recsOut;
            // Params goes by reference and can come back changed; DBNull.Value comes back as an
            // empty string.
            object ownerData = null, parametros = DBNull.Value;
            super.AS_ApplyUpdates("EMPLEADOS", new object[] { "1;Ana Ruiz", "2;Luis Gomez" }, 0, out errorCount, ref ownerData);
            object[] filas = (object[])super.AS_GetRecords("EMPLEADOS", -1, out recsOut, 0, null, ref parametros, ref ownerData);
            foreach (object fila in filas)
                Console.WriteLine(fila);
            Console.WriteLine(super.BuscarFechaServidor());
            super.Dispose();
        }
    }
}
