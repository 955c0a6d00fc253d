/*
 * Loads schema definitions from files or streams and finds the one matching a document and
 * transaction. Each reader yields OdU schemas. These are appended to schemas while AddSchemaKey
 * appends a key to schemaKeys, so index i in one list belongs to index i in the other. j()
 * searches the keys and returns the schema at the same index. The loop name, XSD option, default
 * version, transaction and JSON option are read when a load runs, so their setters must be called
 * before S or n to apply.
 */
using System.IO;

namespace braranex
{
	sealed internal class OLR : Lz
	{
		/// <summary>
		/// Kept in step with schemas: the key at index i selects the schema at index i, and j()
		/// depends on that pairing.
		/// </summary>
		private dR schemaKeys = new dR();
		private fL schemas = new fL();
		private dk xsdLoopName = new dk();
		private dk xsdOption = new dk();
		private dk defaultVersion = new dk();
		private dk defaultTransaction = new dk();
		private dk jsonOption = new dk();
		public OLR()
		{
			// "Loop" is passed to the XSD reader in Q and z unless b() replaces it first.
			xsdLoopName.d("Loop");
		}
		public void b( string value) {
			this.xsdLoopName.d(value);
		}
		public void c( string value) {
			this.xsdOption.d(value);
		}
		public void n( string value) {
			this.defaultVersion.d(value);
		}
		public void L( string value) {
			this.defaultTransaction.d(value);
		}
		public void t( string value) {
			this.jsonOption.d(value);
		}
		public fL Q() {
			return schemas;
		}
		/// <summary>
		/// Format 0 inspects the file to choose a loader, formats 1 to 6 pick one directly, and any
		/// other value throws Mz 1044. An IOException from any loader is rethrown wrapped in Mz.
		/// </summary>
		public void S( string fileName,  int format) {
			try {
				if (format == 0) {
					// The header check runs first and opens the file on every automatic load, even
					// for names ending in ".xsd". The extension tests follow, and any unmatched
					// name goes to the multi-schema loader j.
					if (IsBinarySchema(fileName)) {
						this.I(fileName);
					} else if (IsXsdFile(fileName)) {
						this.Q(fileName);
					} else if (IsPythonFile(fileName)) {
						this.v(fileName);
					} else if (IsConfigFile(fileName)) {
						this.g(fileName);
					} else if (IsJsonFile(fileName)) {
						this.o(fileName, this.jsonOption.h());
					} else {
						this.j(fileName);
					}
				} else if (format == 1) {
					this.I(fileName);
				} else if (format == 2) {
					this.Q(fileName);
				} else if (format == 3) {
					this.j(fileName);
				} else if (format == 4) {
					this.v(fileName);
				} else if (format == 5) {
					this.g(fileName);
				} else if (format == 6) {
					this.o(fileName, this.jsonOption.h());
				} else {
					throw new Mz(1044, "Invalid schema format.");
				}
			}  catch (System.IO.IOException error) { 
				throw new Mz(error);
			}
		}
		/// <summary>
		/// The lookup key is built with the same steps AddSchemaKey uses for its default key: the
		/// first value, the cut at 5 through X(0, 5), a '-', the transaction id, then n(). The
		/// first stored key that R accepts wins, so an earlier-loaded schema shadows a later one
		/// with the same key.
		/// </summary>
		public braranex.OdU j( braranex.OUx document,  string transactionId) {
			braranex.dk key = new braranex.dk();
			key.d(document.lD());
			if (key.Q() > 5) key.X(0, 5);
			key.Q('-');
			key.P(transactionId);
			key.n();
			for (int i = 0; i < schemaKeys.j(); i++) {
				if (key.R(this.schemaKeys.c(i))) {
					return (braranex.OdU) schemas.d(i);
				}
			}
			// Fallback only when the document's lU() is 1 or 2 and OUy.h accepts the transaction
			// id with "CONTRL". Then the first stored key for which j("CONTRL") holds is used.
			if ((document.lU() == 1 || document.lU() == 2) && braranex.OUy.h(transactionId, "CONTRL")) {
				for (int i = 0; i < schemaKeys.j(); i++) {
					key.d(schemaKeys.c(i));
					if (key.j("CONTRL")) {
						return (braranex.OdU) schemas.d(i);
					}
				}
			}
			// No exact key and no fallback match gives null, which callers must handle.
			return null;
		}
		/// <summary>
		/// Format 1 and files whose header IsBinarySchema accepts end up here.
		/// </summary>
		public void I( string fileName) {
			Okq reader = new Okq();
			braranex.OdU schema = reader.F(fileName);
			this.schemas.Add(schema);
			this.AddSchemaKey(schema);
		}
		public void Q( string fileName) {
			OOL reader = new OOL();
			reader.j(this.xsdLoopName.h());
			reader.o(this.xsdOption.h());
			braranex.OdU schema = reader.n(fileName);
			this.schemas.Add(schema);
			this.AddSchemaKey(schema);
		}
		public void v( string fileName) {
			OOR reader = new OOR();
			braranex.OdU schema = reader.Q(fileName);
			this.schemas.Add(schema);
			this.AddSchemaKey(schema);
		}
		public void g( string fileName) {
			OkH reader = new OkH();
			braranex.OdU schema = reader.d(fileName);
			this.schemas.Add(schema);
			this.AddSchemaKey(schema);
		}
		public void j( string fileName) {
			OLv reader = new OLv();
			// This reader can return several schemas from one file, and each one gets its own key
			// in the same order.
			braranex.OdU[] loaded = reader.I(fileName);
			for (int i = 0; i < loaded.Length; i++) {
				this.schemas.Add(loaded[i]);
				this.AddSchemaKey(loaded[i]);
			}
		}
		public void o( string fileName,  string option) {
			ONv reader = new ONv();
			braranex.OdU schema = reader.L(fileName, option);
			this.schemas.Add(schema);
			this.AddSchemaKey(schema);
		}
		/// <summary>
		/// Streams carry no file name to inspect, so format 0 is rejected, as are formats 4, 5 and
		/// 6, each with its own message. Only formats 1 to 3 load.
		/// </summary>
		public void n( braranex.fs stream,  int format) {
			if (format == 0) {
				throw new Mz(1044, "Schema format (automatic) cannot be used with input stream.");
			}
			if (format == 1) {
				this.X(stream);
			} else if (format == 2) {
				this.z(stream);
			} else if (format == 3) {
				this.cb(stream);
			} else {
				if (format == 4) {
					throw new Mz(1044, "Schema format (BOTS) cannot be used with input stream.");
				}
				if (format == 6) {
					throw new Mz(1044, "Schema format (JSON) cannot be used with input stream.");
				}
				if (format == 5) {
					throw new Mz(1044, "Schema format (Altova) cannot be used with input stream.");
				}
				throw new Mz(1044, "Invalid schema format.");
			}
		}
		/// <summary>
		/// The stream loaders add the key before the schema and the file loaders do the reverse;
		/// either way both lists grow by one per schema.
		/// </summary>
		public void X( braranex.fs stream) {
			Okq reader = new Okq();
			braranex.OdU schema = reader.h(stream);
			this.AddSchemaKey(schema);
			this.schemas.Add(schema);
		}
		public void z( braranex.fs stream) {
			OOL reader = new OOL();
			reader.j(this.xsdLoopName.h());
			reader.o(this.xsdOption.h());
			braranex.OdU schema = reader.k(stream);
			this.AddSchemaKey(schema);
			this.schemas.Add(schema);
		}
		public void cb( braranex.fs stream) {
			OLv reader = new OLv();
			braranex.OdU[] loaded = reader.F(stream);
			for (int i = 0; i < loaded.Length; i++) {
				this.AddSchemaKey(loaded[i]);
				this.schemas.Add(loaded[i]);
			}
		}
		/// <summary>
		/// After base.BB, the five settings are copied with ee. Both lists are then rebuilt from
		/// the source in the same order, so the key and schema pairing carries over.
		/// </summary>
		public void BB( braranex.OLR source) {
			base.BB(source);
			this.xsdLoopName.ee(source.xsdLoopName);
			this.xsdOption.ee(source.xsdOption);
			this.defaultVersion.ee(source.defaultVersion);
			this.defaultTransaction.ee(source.defaultTransaction);
			this.jsonOption.ee(source.jsonOption);
			this.schemaKeys.e();
			for (int i = 0; i < source.schemaKeys.j(); i++) {
				this.schemaKeys.d(source.schemaKeys.c(i));
			}
			this.schemas.Clear();
			for (int i = 0; i < source.schemas.e(); i++) {
				this.schemas.Add(source.schemas.d(i));
			}
		}
		/// <summary>
		/// The key comes from the schema's own X().
		/// </summary>
		private void AddSchemaKey( braranex.OdU schema) {
			braranex.dk key = new braranex.dk();
			schema.X(key);
			// When that key fails the Q() > 0 test or R accepts it against "-", and both defaults
			// pass Q() > 0, it is rebuilt from the defaults. For example, a schema reporting only
			// "-" gets defaultVersion (through the same X(0, 5) step), '-' and defaultTransaction.
			if ((key.Q() <= 0 || key.R("-")) && this.defaultVersion.Q() > 0 && this.defaultTransaction.Q() > 0) {
				key.w();
				key.d(this.defaultVersion.h());
				if (key.Q() > 5) {
					key.X(0, 5);
				}
				key.Q('-');
				key.P(this.defaultTransaction.h());
			}
			// n() is applied to every stored key and also to the key built in j(), so both sides
			// go through the same final step before R compares them.
			key.n();
			this.schemaKeys.d(key.h());
		}
		private bool IsXsdFile( string fileName) {
			braranex.dk name = new braranex.dk();
			name.d(fileName);
			name.a();
			return name.j(".xsd");
		}
		private bool IsPythonFile( string fileName) {
			braranex.dk name = new braranex.dk();
			name.d(fileName);
			name.a();
			return name.j(".py");
		}
		private bool IsConfigFile( string fileName) {
			braranex.dk name = new braranex.dk();
			name.d(fileName);
			name.a();
			return name.j(".config");
		}
		private bool IsJsonFile( string fileName) {
			braranex.dk name = new braranex.dk();
			name.d(fileName);
			name.a();
			return name.j(".json");
		}
		/// <summary>
		/// Only the first two bytes are read. One fixed byte pair accepts the file as a binary
		/// schema, another raises the incompatibility Mz, and anything else returns false.
		/// </summary>
		private bool IsBinarySchema( string fileName) {
			fs stream = null;
			try {
				stream = new xf(fileName);
				byte[] header = new byte[2];
				stream.m(header, 0, header.Length);
				if (header[0] == 7 && header[1] == 2) {
					return true;
				}
				if (header[0] == 7 && header[1] == 1) {
					Mz m = new Mz(1044, "Invalid binary schema format. This binary schema is not compatible with this edition. Please recompile the schema.");
					throw m;
				}
				return false;
			} finally {
				if (stream != null) {
					stream.NG();
				}
			}
		}
	} // End class
} // End namespace
