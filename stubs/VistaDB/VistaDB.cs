// Stand-in for the VistaDB engine, with only what DDAExample.cs calls; its interface types are plain classes.
// A database is a text file of records, one a line, their fields split by tabs.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using VistaDB.DDA;
using VistaDB.VistaDBTypes;

namespace VistaDB
{
	public enum VistaDBType { Identity, WChar }
	public enum VistaDBDatabaseOpenMode { NonexclusiveReadWrite }

	public static class VistaDBEngine
	{
		public static class Connections
		{
			public static IVistaDBDDA OpenDDA()
			{
				return new IVistaDBDDA();
			}
		}
	}
}

namespace VistaDB.VistaDBTypes
{
	public class VistaDBString
	{
		public VistaDBString( string value )
		{
			Value = value;
		}

		public object Value { get; }
	}
}

namespace VistaDB.DDA
{
	public class IVistaDBDDA
	{
		public IVistaDBDatabase CreateDatabase( string file, bool a, string password, int b, int c, bool d )
		{
			File.Open( file, FileMode.CreateNew ).Close();
			return new IVistaDBDatabase { file = file };
		}

		/// <summary>
		/// Only keeps the path and ignores the mode and password, so a missing file goes unnoticed
		/// until a later read throws or an append creates it, whereas the VistaDB engine opens the
		/// database file here and throws if it cannot.
		/// </summary>
		public IVistaDBDatabase OpenDatabase( string file, VistaDBDatabaseOpenMode mode, string password )
		{
			return new IVistaDBDatabase { file = file };
		}
	}

	public class IVistaDBDatabase : IDisposable
	{
		internal string file;

		internal void Add( params object[] fields )
		{
			File.AppendAllText( file, string.Join( "\t", fields ) + "\n" );
		}

		string[][] Records()
		{
			return File.ReadAllLines( file ).Select( l => l.Split( '\t' ) ).ToArray();
		}

		public void AddAssembly( string name, string assemblyFile, string description )
		{
			Add( "assembly", name, Convert.ToBase64String( File.ReadAllBytes( assemblyFile ) ), description );
		}

		public void RegisterCLRProc( string name, string method, string assembly, string description )
		{
			Add( "proc", name, method, assembly, description );
		}

		public void DropAssembly( string name, bool force )
		{
			File.WriteAllLines( file, Records()
				.Where( f => !( f[ 0 ] == "assembly" && f[ 1 ] == name || force && f[ 0 ] == "proc" && f[ 3 ] == name ) )
				.Select( f => string.Join( "\t", f ) ) );
		}

		public object InvokeCLRProc( string name, params VistaDBString[] args )
		{
			string[][] records = Records();
			string[] proc = records.First( f => f[ 0 ] == "proc" && f[ 1 ] == name );
			string[] assembly = records.First( f => f[ 0 ] == "assembly" && f[ 1 ] == proc[ 3 ] );
			int dot = proc[ 2 ].LastIndexOf( '.' );
			return new VistaDBString( (string)Assembly.Load( Convert.FromBase64String( assembly[ 2 ] ) ).GetType( proc[ 2 ].Substring( 0, dot ), true )
				.GetMethod( proc[ 2 ].Substring( dot + 1 ) ).Invoke( null, args.Select( a => a.Value ).ToArray() ) );
		}

		public IVistaDBTableSchema NewTable( string name )
		{
			return new IVistaDBTableSchema { name = name };
		}

		public IVistaDBTable CreateTable( IVistaDBTableSchema schema, bool a, bool b )
		{
			Add( "table", schema.name, schema.columns );
			return new IVistaDBTable { db = this, name = schema.name };
		}

		public void PrepareCLRContext() { }
		public void UnprepareCLRContext() { }
		public void Close() { }
		public void Dispose() { }
	}

	public class IVistaDBTableSchema
	{
		internal string name, columns = "";

		public void AddColumn( string name, VistaDBType type, int size = 0 )
		{
			columns += name + " " + type + " " + size + ";";
		}
	}

	public class IVistaDBTable : IDisposable
	{
		internal IVistaDBDatabase db;
		internal string name;

		public void CreateIdentity( string column, string seed, string step )
		{
			db.Add( "identity", name, column, seed, step );
		}

		public void CreateIndex( string name, string expression, bool primary, bool unique )
		{
			db.Add( "index", this.name, name, expression, primary, unique );
		}

		public void Close() { }
		public void Dispose() { }
	}
}
