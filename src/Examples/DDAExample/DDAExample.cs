/*
 * Creates a fresh VistaDB database through the DDA interface, then attaches a CLR assembly to it,
 * registers one procedure from that assembly, calls it and drops the assembly again. Main runs
 * these steps in a fixed order: the database must exist before the assembly is attached, and the
 * procedure must be registered before it is called. Each step reopens the database by name through
 * the shared static DDA object and disposes it when its using block ends.
 */
using System;
using System.Diagnostics;
using System.IO;
using VistaDB;
using VistaDB.DDA;
using VistaDB.VistaDBTypes;

namespace CLIExample
{
	class DDAExample
	{
		/// <summary>
		/// Assigned once in Main; every step opens the database through it, so it must be set
		/// before any of them runs.
		/// </summary>
		static IVistaDBDDA DDAObj = null;
		const string DatabaseName	= "HOWTO-CLRPROC.vdb3";

		static void Main( string[] args )
		{
			Console.WriteLine("Example app for demonstration of CLR Procs from DDA");

			// Deleting an old file first lets CreateDatabase start from an empty database on every
			// run.
			if(File.Exists(DatabaseName))
			{
				File.Delete(DatabaseName);
			}
			
			DDAObj = VistaDBEngine.Connections.OpenDDA();
			Debug.Assert( DDAObj != null, "Could not initialize the DDA Object");

			BuildDatabase();
			
			AttachCLRProcDDA();
			RegisterEchoProcDDA();
			CallProcDDA();
			DetachCLRProcDDA();

			Console.WriteLine("Done.");
		}

		public static void AttachCLRProcDDA()
		{
			using( IVistaDBDatabase db = DDAObj.OpenDatabase(
					DatabaseName, 
					VistaDBDatabaseOpenMode.NonexclusiveReadWrite,
					null ) 
				)
			{
				db.AddAssembly("HOWTO", "HOWTO.DLL", "HOWTO Attached from DDA");
			}
		}
		
		public static void RegisterEchoProcDDA()
		{
			using( IVistaDBDatabase db = DDAObj.OpenDatabase(
					   DatabaseName, 
					   VistaDBDatabaseOpenMode.NonexclusiveReadWrite,
					   null ) 
				)
			{
				db.RegisterCLRProc("EchoString", 
					"HOWTO.ProcTest.EchoString", 
					"HOWTO", 
					"Echo string attached from a DDA call");
			}
		}
		
		public static void DetachCLRProcDDA()
		{
			using( IVistaDBDatabase db = DDAObj.OpenDatabase(
					   DatabaseName, 
					   VistaDBDatabaseOpenMode.NonexclusiveReadWrite,
					   null ) 
				)
			{
				db.DropAssembly( "HOWTO", true );
			}
		}

		public static void CallProcDDA()
		{
			using( IVistaDBDatabase db = DDAObj.OpenDatabase(
					   DatabaseName, 
					   VistaDBDatabaseOpenMode.NonexclusiveReadWrite,
					   null ) 
				)
			{
				// Prepare and Unprepare bracket the InvokeCLRProc call.
				db.PrepareCLRContext();

				string inStr = "Hello World";

				Console.WriteLine("Calling the CLR Proc with " + inStr );

				object result =
					db.InvokeCLRProc("EchoString", 
					new VistaDBString(inStr));

				Console.WriteLine("The CLR Proc should modify it and echo it back");

				Console.WriteLine("InputString: " + inStr );
				// The cast assumes the procedure returns a VistaDBString; any other result type
				// throws here.
				Console.WriteLine("Result: " + 
					((VistaDBString)result).Value.ToString());

				Console.WriteLine("Done.");

				// If InvokeCLRProc throws, this line is skipped, but the using block still
				// disposes db.
				db.UnprepareCLRContext();
			}
		}
		
		
		static public void BuildDatabase()
		{
			IVistaDBDatabase db;
			db = DDAObj.CreateDatabase(DatabaseName, false, null, 
				1, 0, false );

			IVistaDBTableSchema schema;
			schema = db.NewTable("test");

			schema.AddColumn("col0", VistaDBType.Identity);
			schema.AddColumn("col1", VistaDBType.WChar, 2000);
			
			IVistaDBTable table; 
			table = db.CreateTable(schema, false, false);
			table.CreateIdentity("col0", "1000", "1");
			table.CreateIndex("idxCol0", "col0", true, true);

			table.Close();
			table.Dispose();
			table = null;

			db.Close();
			db.Dispose();
			db = null;
		}
	}
}
