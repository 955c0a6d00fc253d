// TElPDFFile's cross-reference streams and object streams (PDF 1.5), written from the document's callers (GetXRefEntry's
// etObjStream entries, ContainsObjectStreams): the /Type /XRef stream is decoded (Flate, PNG predictors) into entries,
// and the objects of unencrypted object streams are parsed out of them; the streams themselves then leave the object
// table, so a reassembled save writes plain objects and a classic cross-reference table.
using System;
using System.Collections.Generic;

namespace SBPDFCore
{
	public partial class TElPDFFile
	{
		protected internal HashSet<int> FStructureStreams = new HashSet<int>();

		static byte[] DecodedStream(TElPDFStream Stream)
		{
			byte[] data = Stream.DecompressedStream;
			TElPDFDictionary parms = __Global.GetDictionaryObjectFromDictionary(Stream.Dict, "DecodeParms", false);
			int predictor = __Global.GetIntObjectFromDictionary(parms, "Predictor", 1, false);
			if (predictor == 1)
				return data;
			if (!SBPDFUtils.__Global.IsPNGPredictor(predictor))
				throw new EElPDFError("Unsupported predictor algorithm: " + predictor);
			return SBPDFUtils.__Global.DecodePNG(data, 0, data.Length, __Global.GetIntObjectFromDictionary(parms, "Columns", 1, false),
				__Global.GetIntObjectFromDictionary(parms, "Colors", 1, false), __Global.GetIntObjectFromDictionary(parms, "BitsPerComponent", 8, false));
		}

		partial void ReadXRefStream(long Offset, Dictionary<long, TElPDFXrefEntry> Entries, ref TElPDFXRef Section)
		{
			TElPDFStream xs = ReadIndirect(Offset).Obj as TElPDFStream;
			if (xs == null || __Global.GetNameObjectFromDictionary(xs.Dict, "Type", "", false) != "XRef")
				return;
			FStructureStreams.Add(((TElPDFIndirect)xs.Parent).ObjNumber);
			byte[] data = DecodedStream(xs);
			TElPDFArray w = __Global.GetArrayObjectFromDictionary(xs.Dict, "W", true);
			int[] width = new int[3];
			for (int i = 0; i < 3 && i < w.Count; i++)
				width[i] = (int)((TElPDFReal)w[i]).IntValue;
			TElPDFArray index = __Global.GetArrayObjectFromDictionary(xs.Dict, "Index", false);
			List<long> ranges = new List<long>();
			if (index == null)
				ranges.AddRange(new long[] { 0, __Global.GetIntObjectFromDictionary(xs.Dict, "Size", 0, true) });
			else
				for (int i = 0; i < index.Count; i++)
					ranges.Add(((TElPDFReal)index[i]).IntValue);
			int pos = 0;
			for (int r = 0; r + 1 < ranges.Count; r += 2)
				for (long k = 0; k < ranges[r + 1]; k++)
				{
					long[] f = new long[3];
					for (int i = 0; i < 3; i++)
						for (int b = 0; b < width[i]; b++)
						{
							if (pos >= data.Length)
								throw new EElPDFError("Invalid cross-reference stream");
							f[i] = (f[i] << 8) | data[pos++];
						}
					long type = width[0] == 0 ? 1 : f[0];
					long key = ranges[r] + k;
					if (Entries.ContainsKey(key))
						continue;
					if (type == 1)
						Entries[key] = new TElPDFXrefEntry { ObjN = (int)key, GenN = (int)f[2], Ofs = f[1] };
					else if (type == 2)
					{
						Entries[key] = new TElPDFXrefEntry { ObjN = (int)key, Ofs = f[2], StmObjN = (int)f[1], EntryType = TPDFXrefEntryType.etObjStream };
						ContainsObjectStreams = true;
					}
					else
						Entries[key] = null;
				}
			TElPDFDictionary trailer = xs.Dict.CreateCopy() as TElPDFDictionary;
			foreach (string name in new[] { "Type", "W", "Index", "Filter", "DecodeParms", "Length" })
				trailer.RemoveItemByName(name);
			Section = new TElPDFXRef(this);
			Section.Trailer = trailer;
		}

		partial void LoadObjectStreams(List<TElPDFXrefEntry> Entries)
		{
			// Per object stream: its decoded data, /First, and each stored object's number and offset, in order.
			Dictionary<int, KeyValuePair<byte[], long[]>> streams = new Dictionary<int, KeyValuePair<byte[], long[]>>();
			byte[] saved = FData;
			int savedPos = FPos;
			try
			{
				foreach (TElPDFXrefEntry e in Entries)
				{
					if (e.EntryType != TPDFXrefEntryType.etObjStream)
						continue;
					if (Encrypted)
						throw new EElPDFError("Object streams of encrypted documents are not supported");
					KeyValuePair<byte[], long[]> st;
					if (!streams.TryGetValue(e.StmObjN, out st))
					{
						TElPDFIndirect holder = FindObj(e.StmObjN, 0);
						TElPDFStream os = holder == null ? null : holder.Obj as TElPDFStream;
						if (os == null)
							throw new EElPDFError("Object stream " + e.StmObjN + " not found");
						FStructureStreams.Add(e.StmObjN);
						FData = DecodedStream(os);
						FPos = 0;
						int n = __Global.GetIntObjectFromDictionary(os.Dict, "N", 0, true);
						long[] header = new long[n * 2 + 1];
						header[0] = __Global.GetIntObjectFromDictionary(os.Dict, "First", 0, true);
						for (int i = 0; i < n * 2; i++)
							header[i + 1] = ReadInt();
						st = new KeyValuePair<byte[], long[]>(FData, header);
						streams[e.StmObjN] = st;
					}
					long[] h = st.Value;
					if (e.Ofs < 0 || e.Ofs * 2 + 2 >= h.Length || h[e.Ofs * 2 + 1] != e.ObjN)
						throw new EElPDFError("Invalid object stream entry for object " + e.ObjN);
					FData = st.Key;
					FPos = (int)(h[0] + h[e.Ofs * 2 + 2]);
					TElPDFIndirect obj = new TElPDFIndirect(this);
					obj.ObjNumber = e.ObjN;
					obj.GenNumber = 0;
					obj.Obj = ReadObject();
					Add(obj);
				}
			}
			finally
			{
				FData = saved;
				FPos = savedPos;
			}
			// The cross-reference and object streams are structure: their contents now live in the objects.
			foreach (int num in FStructureStreams)
			{
				TElPDFIndirect o = FindObj(num, 0);
				if (o != null)
				{
					FObjects.Remove(((long)num << 16) | (uint)o.GenNumber);
					TElPDFObject r = FRoot.Find(num, o.GenNumber);
					if (r != null) FRoot.Remove(r);
				}
			}
			FStructureStreams.Clear();
		}
	}
}
