/*
 * Extends the Zip archive component so that a stored archive carries a META-INF folder and a
 * manifest entry. SetManifest and ScanAsync keep the manifest text in _jarcomment.
 * StoreFullJarAsync adds any missing folder or manifest entry to the front of _jar and sets
 * _writemetainf and _writemanifest before the base store runs. While storing, the header hooks use
 * those flags to write the folder and a default manifest themselves, and the element hooks write a
 * non-empty _jarcomment as the manifest's data.
 */
namespace ipw240T {
#line 2 "jar.cs"
using System;
	using System.ComponentModel;
	using System.Threading.Tasks;
#pragma warning disable 1591
		/// <include file='jar.xml' path='doc/class[@name="Jar"]/open/*'/>
	internal sealed class Jar : Zip {
#pragma warning restore 1591
		/// <summary>
		/// Builds the default manifest: a version line and a blank line, 23 ASCII characters and so
		/// 23 UTF-8 bytes.
		/// </summary>
		private byte[] _buildmanifest () {
			string manifest = "Manifest-Version: 1.0\n\n";
      return System.Text.Encoding.UTF8.GetBytes(manifest);
		}

		/// <summary>
		/// Sets the contents of the JAR manifest.
		/// </summary>
		/// <exception cref="System.IO.IOException">Thrown in case of an error.</exception>
		/// <param name="manifest">The manifest text.</param>
		public void SetManifest(string manifest) {
			// Refuses the change while _readsettingscalled is 2.
			if (_readsettingscalled == 2) ThrowException(125, @"Component is busy.");
      _jarcomment = Validate(manifest);
    }

		/// <summary>
		/// Each call appends one new, empty JarEntry to _jar.
		/// </summary>
		protected internal override void _Set() {
      _jar.Add(new JarEntry());
		}

		/// <summary>
		/// Persists the full JAR archive data.
		/// </summary>
		/// <remarks>
		/// 	<para>A META-INF folder and a manifest entry are added to the archive when they are missing.</para>
		/// </remarks>
    public override async Task StoreFullJarAsync() {
			if (_IsBusy()) ThrowException(125, @"Component is busy.");
      int i = -1;
      int j = -1;

      // Stops as soon as both the folder (i) and the manifest (j) are found. Names are upper-cased
      // with the invariant culture and match with or without a leading slash, so
      // "meta-inf/Manifest.mf" matches too.
      for(int k = 0; k < _jar.Count && (i == -1 || j == -1); ++k) {
        string filename = ((JarEntry)_jar[k]).Filename;
        if (filename.ToUpper(System.Globalization.CultureInfo.InvariantCulture).Equals("META-INF/"))
          i = k;
        else if (filename.ToUpper(System.Globalization.CultureInfo.InvariantCulture).Equals("/META-INF/"))
          i = k;
        else if (filename.ToUpper(System.Globalization.CultureInfo.InvariantCulture).Equals("META-INF/MANIFEST.MF") || filename.ToUpper(System.Globalization.CultureInfo.InvariantCulture).Equals("/META-INF/MANIFEST.MF"))
          j = k;
      }

      if (j == -1) {
        // A missing manifest is inserted at index 0 and takes the current _jarcomment as its
        // header data.
        _jar.Insert(0, new JarEntry());
        ((JarEntry)_jar[0]).Filename = "META-INF/MANIFEST.MF";
        ((JarEntry)_jar[0]).SetHeaderData(_jarcomment);
        ((JarEntry)_jar[0]).Attributes = 0x20;
        ((JarEntry)_jar[0]).ExtraField = "";
        j = 0;
      }

      if (i == -1) {
        // The folder is also inserted at index 0, so it lands in front of the manifest. The
        // manifest, whether found or just added, moves down one slot, hence j++: a manifest found
        // at 3 with no folder ends up at 4.
        _jar.Insert(0, new JarEntry());
        ((JarEntry)_jar[0]).Filename = "META-INF/";
        ((JarEntry)_jar[0]).SetHeaderData("");
        ((JarEntry)_jar[0]).Attributes = 0x10;
        ((JarEntry)_jar[0]).ExtraField = "";
        j++;
      }

      // A non-empty manifest text replaces the header data of the entry at j, whether that entry
      // was found or inserted.
      if (!_jarcomment.Equals("")) 
        ((JarEntry)_jar[j]).SetHeaderData(_jarcomment);

      _writemetainf = true;
      // The default manifest is written only if the manifest entry has no data at this point.
      _writemanifest = ((JarEntry)_jar[j]).GetData().Equals("");

			await base.StoreFullJarAsync();
		}

		public override async Task ScanAsync() {
			await base.ScanAsync();
      // Cleared first, so an archive without a manifest leaves _jarcomment empty. The first
      // matching entry wins.
      _jarcomment = "";

      for (int i = 0; i < _jar.Count; i++)
			{
				string filename = ((JarEntry)_jar[i]).Filename.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
        if (filename.Equals("META-INF/MANIFEST.MF") || filename.Equals("/META-INF/MANIFEST.MF")) {
          _jarcomment = ((JarEntry)_jar[i]).GetData();
				  break;
        }
			}
    }

    /// <summary>
    /// For the folder or the manifest, when its flag is set, this writes the header here and clears
    /// the flag so it happens only once. It then returns without calling the base. Only names
    /// without a leading slash match here. Every other entry goes to the base.
    /// </summary>
    protected internal override void _BeforeStoreJarHeader(int index, IArchiveHeader hdr) {
			string filename = ((JarEntry)_jar[index]).Filename.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
      if (_writemetainf && filename.Equals("META-INF/")) {
        base._CNotify(index, new bool[1]);
        _writemetainf = false;

        var jarfldr = new JarHeader("META-INF/");
        jarfldr.SetCharset(_charset);
        jarfldr.Attributes = 0x08;
        jarfldr.SetTime();
        jarfldr.OS = 0x10;

        hdr.PersistByRef(jarfldr);

        hdr.Done();
        base._DStoreJarElement(index);

        return;
      }

      if (_writemanifest && filename.Equals("META-INF/MANIFEST.MF")) {
        base._CNotify(index, new bool[1]);
        _writemanifest = false;

        var jarhdr = new JarHeader("META-INF/MANIFEST.MF");
        jarhdr.Attributes = 0x08;
        jarhdr.SetTime();

        hdr.PersistByRef(jarhdr);

        byte[] mfdata = _buildmanifest();
        hdr.Write(mfdata, 0, mfdata.Length);

        hdr.Done();
        base._DStoreJarElement(index);

        return;
      }

		  base._BeforeStoreJarHeader(index, hdr);
    }

    /// <summary>
    /// Same branches as _BeforeStoreJarHeader, with the header writes awaited.
    /// </summary>
    protected internal override async Task _BeforeStoreJarHeaderAsync(int index, IArchiveHeader hdr) {
			string filename = ((JarEntry)_jar[index]).Filename.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
      if (_writemetainf && filename.Equals("META-INF/")) {
        base._CNotify(index, new bool[1]);
        _writemetainf = false;

        var jarfldr = new JarHeader("META-INF/");
        jarfldr.SetCharset(_charset);
        jarfldr.Attributes = 0x08;
        jarfldr.SetTime();
        jarfldr.OS = 0x10;
        
        await hdr.PersistByRefAsync(jarfldr);

        await hdr.DoneAsync();
        base._DStoreJarElement(index);

        return;
      }

      if (_writemanifest && filename.Equals("META-INF/MANIFEST.MF")) {
        base._CNotify(index, new bool[1]);
        _writemanifest = false;

        var jarhdr = new JarHeader("META-INF/MANIFEST.MF");
        jarhdr.Attributes = 0x08;
        jarhdr.SetTime();
        
        await hdr.PersistByRefAsync(jarhdr);

        byte[] mfdata = _buildmanifest();
        await hdr.WriteAsync(mfdata, 0, mfdata.Length);

        await hdr.DoneAsync();
        base._DStoreJarElement(index);

        return;
      }

		  await base._BeforeStoreJarHeaderAsync(index, hdr);
    }


    protected internal override void _StoreJarElement(int index) {
			string filename = ((JarEntry)_jar[index]).Filename.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
      // Writes _jarcomment as the manifest's text data only when that text is non-empty and the
      // component is not read-only. An IOException is passed to FireException instead of
      // propagating.
      if ((filename.Equals("META-INF/MANIFEST.MF") || filename.Equals("/META-INF/MANIFEST.MF")) && !_jarcomment.Equals("") && !_readonly) { // process new data in the stream destined for manifest
        try {
          var s = ((JarEntry)_jar[index]).GetData();
          _PutTextData(s, _jarcomment, _entrydata.GetPath(index), _entrydata.Get(index).GetMode(), index, ((JarEntry)_jar[index]).Encoding);
        } catch(System.IO.IOException e) {
          FireException(e);
        }
      } else {
        base._StoreJarElement(index);
      }
    }

    /// <summary>
    /// Mirrors _StoreJarElement, awaiting the text write and the base call.
    /// </summary>
    protected internal override async Task _StoreJarElementAsync(int index) {
			string filename = ((JarEntry)_jar[index]).Filename.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
      if ((filename.Equals("META-INF/MANIFEST.MF") || filename.Equals("/META-INF/MANIFEST.MF")) && !_jarcomment.Equals("") && !_readonly) { // process new data in the stream destined for manifest
        try {
          var s = ((JarEntry)_jar[index]).GetData();
          await _PutTextDataAsync(s, _jarcomment, _entrydata.GetPath(index), _entrydata.Get(index).GetMode(), index, ((JarEntry)_jar[index]).Encoding);
        } catch(System.IO.IOException e) {
          FireException(e);
        }
      } else {
        await base._StoreJarElementAsync(index);
      }
    }

    /// <summary>
    /// Clears the manifest through SetManifest, which throws if _readsettingscalled is 2, and sets
    /// the charset back to UTF-8.
    /// </summary>
    public override async Task ResetAsync() {
      await base.ResetAsync();
      SetManifest("");
      _SetCharset("UTF-8");
    }
	}
}
