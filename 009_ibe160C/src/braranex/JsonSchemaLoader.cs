/*
 * Reads a JSON schema file and its segment file into an ONg. Load sets up a parser and hands it to
 * ParseSchema, which requires Release and DocumentType, resolves the segment file, and parses
 * TransactionSet into a tree of TransactionSetEntry objects in which an entry with children is a
 * loop. LoadSegments reads the segment file: its optional Qualifiers are parsed first into a
 * name-keyed table so that elements under Segments can refer to them, and the result is a table of
 * SegmentDefinition keyed by tag. When CacheSchemas is true, those tables are kept in the static
 * schemaCache by path and reused until ClearCache is called.
 */
using System;
using System.Collections;

namespace braranex {

    internal sealed class JsonSchemaLoader : Lz {
    
        /// <summary>
        /// Global switch read on every load. When it is true, segment tables are shared by path
        /// across all later loads, so a changed segment file is not seen until ClearCache is
        /// called.
        /// </summary>
        public static bool CacheSchemas = false;
        /// <summary>
        /// Maps a segment-file path to its Hashtable of SegmentDefinition by tag; inserts and
        /// clears both lock on this object.
        /// </summary>
        private static Hashtable schemaCache = new Hashtable();

		public static ONg Load(string schemaFile, string segmentFile)
		{
			// LoadSegments applies the same four parser settings, so schema and segment files are
			// read alike.
			gJ file = new gJ(schemaFile);
			sq parser = new sq(null, new object());
			parser.Y(true);
			parser.c(true);
			parser.n(true);
			parser.g(false);
			try
			{
				return ParseSchema(parser, file, segmentFile);
			}
			catch (System.IO.IOException ex)
			{
				// Only IOException is wrapped here; other exceptions from parsing pass through as
				// thrown.
				throw new Mz((System.Exception)ex);
			}
		}

		public static void ClearCache()
		{
			Hashtable cache;
			// Takes the same lock GetCachedSegments uses for insertion, so a clear cannot
			// interleave with an insert.
			System.Threading.Monitor.Enter((object)(cache = schemaCache));
			try
			{
				schemaCache.Clear();
			}
			finally
			{
				System.Threading.Monitor.Exit((object)cache);
			}
		}

		private static ONg ParseSchema(sq parser, gJ file, string segmentFile)
		{
			ONg schema = new ONg();
			ParseFile(parser, file.R());
			dk release = new dk();
			// A schema without /json/Release is rejected with code 1044. The release text is kept
			// in release because the default segment file name below is built from it.
			bool check = !parser.P("/json/Release");
			if (!check)
			{
				release.d(parser.t());
				schema.L(release.h());
			}
			else
			{
				throw new Mz(1044, "Invalid schema.");
			}
			// DocumentType is required in the same way.
			check = !parser.P("/json/DocumentType");
			if (!check)
			{
				schema.F(parser.t());
			}
			else
			{
				throw new Mz(1044, "Invalid schema.");
			}

			// With no segment file given, the file is looked for beside the schema: first
			// "MelmeTro_<release>.json", then "<release>.json". For release "4010" in "c:/s/a.json"
			// that is "c:/s/MelmeTro_4010.json", then "c:/s/4010.json".
			check = (segmentFile == null || segmentFile.Length == 0);
			// An explicit segment file is used as given, with no lookup beside the schema.
			if (!check)
			{
				check = !CacheSchemas;
				if (!check)
				{
					Hashtable segments = GetCachedSegments(segmentFile);
					schema.Y(segments);
				}
				else
				{
					schema.Y(LoadSegments(segmentFile));
				}
			}
			else
			{
				dk path = new dk();
				path.d(file.L());
				path.Q('/');
				// directoryLength marks the end of the directory prefix, so the fallback name can
				// be written right after it.
				int directoryLength = path.Q();
				path.P("MelmeTro_");
				path.P(release.h());
				path.P(".json");
				// Only the first candidate is tested with OUy.M; when that test fails, the second
				// name is used without a further test.
				check = OUy.M(path.h());
				if (!check)
				{
					path.eQ(directoryLength);
					path.P(release.h());
					path.P(".json");
				}
				check = !CacheSchemas;
				if (!check)
				{
					Hashtable segments = GetCachedSegments(path.h());
					schema.Y(segments);
				}
				else
				{
					schema.Y(LoadSegments(path.h()));
				}
			}

			// S() yields the first entry under TransactionSet, and ParseTransactionEntries walks
			// the rest through its siblings.
			schema.v(ParseTransactionEntries(parser.v("/json/TransactionSet").S()));
			return schema;
		}

		/// <summary>
		/// Builds one element definition from the key/value children of node; keys outside the
		/// listed set are skipped. qualifiers is the table LoadSegments built from
		/// /json/Qualifiers, and it is consulted only for qualifierref.
		/// </summary>
		private static ONE ParseElement(sy node, Hashtable qualifiers)
		{
			ONE element = new ONE();
			sy child = node.S();
			dk key = new dk();
			while (child != null)
			{
				key.d(child.Q());
				string value = child.X();
				bool check = !key.t("id");
				if (!check)
				{
					element.k(value);
				}
				else
				{
					check = !key.t("name");
					if (!check)
					{
						element.c(value);
					}
					else
					{
						check = !key.t("desc");
						if (!check)
						{
							element.P(value);
						}
						else
						{
							check = !key.t("required");
							if (!check)
							{
								element.j(value);
							}
							else
							{
								check = !key.t("repeat");
								if (!check)
								{
									element.g(OUy.k(child.X()));
								}
								else
								{
									check = !key.t("datatype");
									if (!check)
									{
										element.v(value);
									}
									else
									{
										check = !key.t("minlength");
										if (!check)
										{
											element.n(OUy.k(value));
										}
										else
										{
											check = !key.t("maxlength");
											if (!check)
											{
												element.X(OUy.k(value));
											}
											else
											{
												// An inline qualifiers object is parsed into its own
												// table here, while qualifierref below shares a
												// named table from the segment file.
												check = !key.t("qualifiers");
												if (!check)
												{
													element.vs(ParseQualifier(child));
												}
												else
												{
													check = !key.t("count");
													if (!check)
													{
														element.M(OUy.k(value));
													}
													else
													{
														check = !key.t("components");
														if (!check)
														{
															// Components are parsed with ParseElement as well,
															// so a component may carry its own qualifiers or
															// components.
															ParseComponents(element, child, qualifiers);
														}
														else
														{
															check = !key.t("qualifierref");
															if (!check)
															{
																string qualifierName = value;
																// The reference is trimmed before lookup, so " ABC "
																// finds the table named "ABC". An unknown name stops
																// the load with 1044 and puts the name in the
																// message.
																qualifierName = qualifierName.Trim();
																QualifierTable qualifier = (QualifierTable)At.p(qualifiers, qualifierName);
																check = !(qualifier == null);
																if (!check)
																{
																	throw new Mz(1044, "Invalid schema: Cannot find Qualifier \"" + qualifierName + "\".");
																}
																element.vs(qualifier);
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
				child = child.M();
			}
			return element;
		}

		private static void ParseComponents(ONE element, sy node, Hashtable qualifiers)
		{
			// Adds one component per child of node, in order, and stops at the first null result.
			sy child = node.S();
			while (child != null)
			{
				ONE component = ParseElement(child, qualifiers);
				bool check = !(component == null);
				if (!check)
					return;
				element.F(component);
				child = child.M();
			}
		}

		/// <summary>
		/// Feeds the file to parser in chunks of at most 10000 bytes, each decoded with Mq.D and
		/// passed to parser.M in file order.
		/// </summary>
		private static void ParseFile(sq parser, string path)
		{
			fs stream = null;
			byte[] buffer;
			int count;
			try
			{
				stream = new xf(path);
				buffer = new byte[10000];
				count = 0;
				while ((count = stream.Bp(buffer)) > 0)
				{
					parser.M(Mq.D(buffer, 0, count));
				}
			}
			catch (System.IO.IOException ex)
			{
				// Read failures become Mz code 1000 carrying the IOException text.
				throw new Mz(1000, "Could not parse file: " + Mz.M(ex));
			}
			finally
			{
				bool check = stream == null;
				if (!check)
				{
					try
					{
						// A failed close is ignored, so it cannot replace an exception already
						// thrown from the try block.
						stream.NG();
					}
					catch (System.IO.IOException)
					{
					}
				}
			}
		}

		private static Hashtable LoadSegments(string path)
		{
			Hashtable segments = new Hashtable();
			sq parser = new sq(null, new object());
			parser.Y(true);
			parser.c(true);
			parser.n(true);
			parser.g(false);
			ParseFile(parser, path);
			Hashtable qualifiers = new Hashtable();
			// Qualifiers must be read before Segments because ParseElement resolves qualifierref
			// against this table; the section itself is optional.
			sy node = parser.v("/json/Qualifiers");
			sy child = null;
			bool check = node == null;
			if (!check)
			{
				child = node.S();
				while (child != null)
				{
					QualifierTable qualifier = ParseQualifier(child);
					At.Y((Hashtable)qualifiers, (object)qualifier.GetName(), (object)qualifier);
					child = child.M();
				}
			}
			node = parser.v("/json/Segments");
			// Unlike Qualifiers, the Segments section is required, and its absence gives 1044.
			check = !(node == null);
			if (!check)
			{
				throw new Mz(1044, "Invalid schema.");
			}
			child = node.S();
			while (child != null)
			{
				SegmentDefinition segment = ParseSegment(child, qualifiers);
				check = !(segment == null);
				// Collection stops at the first child without a tag, where ParseSegment returns
				// null; later segments are not read.
				if (!check)
					break;
				At.Y((Hashtable)segments, (object)segment.GetTag(), (object)segment);
				child = child.M();
			}
			return segments;
		}

		/// <summary>
		/// The node's own name becomes the table name, and each child adds one code (its name) and
		/// one description (its value). So a child A with value "Apple" gives code A at the same
		/// index as description Apple.
		/// </summary>
		private static QualifierTable ParseQualifier(sy node)
		{
			QualifierTable qualifier = new QualifierTable();
			sy current = node;
			qualifier.SetName(current.Q());
			for (current = current.S(); current != null; current = current.M())
			{
				qualifier.AddCode(current.Q());
				qualifier.AddDescription(current.X());
			}
			return qualifier;
		}

		/// <summary>
		/// A segment is a named node whose Elements child lists its element definitions in order.
		/// </summary>
		private static SegmentDefinition ParseSegment(sy node, Hashtable qualifiers)
		{
			string tag = node.Q();
			bool check = !(tag == null);
			if (!check)
			{
				return null;
			}
			SegmentDefinition segment = new SegmentDefinition(tag);
			sy elements = node.h("Elements");
			sy child = elements.S();
			while (child != null)
			{
				ONE element = ParseElement(child, qualifiers);
				check = !(element == null);
				if (!check)
					break;
				segment.AddElement(element);
				child = child.M();
			}
			return segment;
		}

		/// <summary>
		/// Walks node and its following siblings, producing one entry each.
		/// </summary>
		private static fL ParseTransactionEntries(sy node)
		{
			fL entries = new fL();
			sy current = node;
			while (current != null)
			{
				TransactionSetEntry entry = ParseTransactionEntry(current);
				entries.Add((object)entry);
				current = current.M();
			}
			return entries;
		}

		/// <summary>
		/// Entries start at min 0 and max 1; any key not given keeps its default.
		/// </summary>
		private static TransactionSetEntry ParseTransactionEntry(sy node)
		{
			TransactionSetEntry entry = new TransactionSetEntry();
			sy child = node.S();
			dk key = new dk();
			while (child != null)
			{
				key.d(child.Q());
				key.a();
				string value = child.X();
				bool check = !key.R("id");
				if (!check)
				{
					entry.SetId(value);
				}
				else
				{
					check = !key.R("min");
					if (!check)
					{
						int min = OUy.k(value);
						entry.SetMin(min);
					}
					else
					{
						check = !key.R("max");
						if (!check)
						{
							dk maxText = new dk();
							maxText.d(value);
							maxText.eO('"');
							// "unbounded" becomes 999999. Any other text is read as a number, and
							// 0 or less becomes 1, so "0" yields 1 and "3" yields 3.
							check = !maxText.t("unbounded");
							if (!check)
							{
								entry.SetMax(999999);
							}
							else
							{
								int max = maxText.g();
								entry.SetMax(max <= 0 ? 1 : max);
							}
						}
						else
						{
							check = !key.R("loop");
							if (!check)
							{
								// A loop key makes this entry a loop, since IsLoop turns true once
								// the entry has children.
								ParseLoop(child, entry);
							}
						}
					}
				}
				child = child.M();
			}
			return entry;
		}

		private static void ParseLoop(sy node, TransactionSetEntry entry)
		{
			sy child = node.S();
			while (child != null)
			{
				TransactionSetEntry childEntry = ParseTransactionEntry(child);
				bool check = !(childEntry == null);
				if (!check)
					return;
				entry.AddChild(childEntry);
				child = child.M();
			}
		}

		/// <summary>
		/// Returns the cached table for path, or loads the table and stores it. The load runs
		/// outside the lock; only the insert is locked.
		/// </summary>
		private static Hashtable GetCachedSegments(string path)
		{
			if (schemaCache.ContainsKey((object)path))
			{
				return (Hashtable)At.p(schemaCache, path);
			}
			Hashtable segments = LoadSegments(path);
			Hashtable cache;
			System.Threading.Monitor.Enter((object)(cache = schemaCache));
			try
			{
				At.Y((Hashtable)schemaCache, (object)path, (object)segments);
			}
			finally
			{
				System.Threading.Monitor.Exit((object)cache);
			}
			return segments;
		}
    }
}
