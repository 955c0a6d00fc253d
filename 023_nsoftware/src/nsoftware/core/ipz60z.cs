/*
 * Adapts the archive component for jar output: p receives "UTF-8" at construction and on reset.
 * Before writing, b() makes sure the entry list holds META-INF/ and META-INF/MANIFEST.MF,
 * inserting them at the front when missing. A manifest path set through a(value) becomes the
 * manifest entry's source, and with no source a(int, writer) writes a built-in manifest instead.
 * c() loads the list and records the listed manifest's source, and a(int) extracts the manifest to
 * that path.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.ComponentModel.Design;
using System.Drawing.Design;

namespace nsoftware.core {
internal class ipz60z
	: ipz60n
{
	/// <summary>
	/// Fixed four-byte extra field attached only to the META-INF/ directory entry.
	/// </summary>
	private byte[] jarExtraField;
	/// <summary>
	/// One-shot flags, set in b() and cleared by a(int, writer) the first time each special entry
	/// is written.
	/// </summary>
	private bool addMetaInfDirectory;
	private bool addDefaultManifest;
	private void InitJarExtraField()
	{
		jarExtraField = new byte[4];
		jarExtraField[0] = 254;
		jarExtraField[1] = 202;
		jarExtraField[2] = 0;
		jarExtraField[3] = 0;
	}
	private nsoftware.core.j2cs.ipz60c manifest = nsoftware.core.j2cs.ipz60c.a("");
	public ipz60z(object owner, object state) 
		: base(new object(), state)
	{
		InitJarExtraField();
		p(nsoftware.core.j2cs.ipz60c.a("UTF-8"));
		if (owner is ipz60r)
		{
			((ipz60a9)this).f = (ipz60r)owner;
		}
	}
	private byte[] DefaultManifestBytes()
	{
		nsoftware.core.j2cs.ipz60c text = nsoftware.core.j2cs.ipz60c.a("Manifest-Version: 1.0\n\n");
		byte[] bytes = ipz60a3.b(text);
		return bytes;
	}

	public nsoftware.core.j2cs.ipz60c i()
	{
		nsoftware.core.j2cs.ipz60c value = manifest;
		return value;
	}
	/// <summary>
	/// The busy check here looks at bj == 2 rather than at ac().
	/// </summary>
	public void a(nsoftware.core.j2cs.ipz60c value)
	{
		if (bj == 2)
		{
			e(125, nsoftware.core.j2cs.ipz60c.a("Component is busy."));
		}

		manifest = q(value);
	}
	public override void b()
	{
		if (ac())
		{
			e(125, nsoftware.core.j2cs.ipz60c.a("Component is busy."));
		}

		int metaInfIndex = -1;
		int manifestIndex = -1;
		// Stops as soon as both entries are found; names with a leading slash also count.
		for (int i = 0; i < bu && (metaInfIndex == -1 || manifestIndex == -1); i++)
		{
			nsoftware.core.j2cs.ipz60c name = (nsoftware.core.j2cs.ipz60c)bv.c(i);
			if (name.f().Equals("META-INF/"))
			{
				metaInfIndex = i;
			}
			else if (name.f().Equals("/META-INF/"))
			{
				metaInfIndex = i;
			}
			else if (name.f().Equals("META-INF/MANIFEST.MF") || name.f().Equals("/META-INF/MANIFEST.MF"))
			{
				manifestIndex = i;
			}
		}

		if (manifestIndex == -1)
		{
			bv.b(0,  (object)new nsoftware.core.j2cs.ipz60c("META-INF/MANIFEST.MF"));
			bw.b(0,  (object)new nsoftware.core.j2cs.ipz60c(nsoftware.core.j2cs.ipz60c.a(manifest)));
			bx.b(0,  (object)new ipz60bd(32));
			co.b(0,  (object)new nsoftware.core.j2cs.ipz60c(""));
			bu++;
			manifestIndex = 0;
		}

		// The manifest is inserted first and META-INF/ then goes in front of it, so the directory
		// ends at index 0 and manifestIndex moves to 1. An existing manifest at index k likewise
		// moves to k + 1.
		if (metaInfIndex == -1)
		{
			bv.b(0,  (object)new nsoftware.core.j2cs.ipz60c("META-INF/"));
			bw.b(0,  (object)new nsoftware.core.j2cs.ipz60c(""));
			bx.b(0,  (object)new ipz60bd(16));
			co.b(0,  (object)new nsoftware.core.j2cs.ipz60c(""));
			bu++;
			manifestIndex++;
		}

		if (!manifest.c(""))
		{
			bw.a(manifestIndex,  (object)manifest);
		}

		addMetaInfDirectory = true;
		// The built-in manifest is used only when the manifest entry still has no source after the
		// stored path is applied.
		addDefaultManifest = ((nsoftware.core.j2cs.ipz60c)bw.c(manifestIndex)).c("");
		base.b();
	}

	/// <summary>
	/// Error 120 is reported when no entry is named META-INF/MANIFEST.MF, with or without a leading
	/// slash; manifest is left empty in that case.
	/// </summary>
	public override void c()
	{
		base.c();
		manifest = nsoftware.core.j2cs.ipz60c.a("");
		for (int i = 0; i < bu; i++)
		{
			nsoftware.core.j2cs.ipz60c name = nsoftware.core.j2cs.ipz60c.a(((nsoftware.core.j2cs.ipz60c)bv.c(i)).f());
			if (name.c("META-INF/MANIFEST.MF") || name.c("/META-INF/MANIFEST.MF"))
			{
				manifest = (nsoftware.core.j2cs.ipz60c)bw.c(i);
				return;
			}
		}

		e(120, nsoftware.core.j2cs.ipz60c.a("The jar file does not contain a manifest."));
	}
	/// <summary>
	/// Only the exact names "META-INF/" and "META-INF/MANIFEST.MF" are handled here, each once per
	/// b() call. Every other entry, and a manifest that has a source, goes through the base writer.
	/// </summary>
	protected internal override void a(int index, ipz60ab writer)
	{
		nsoftware.core.j2cs.ipz60c name = nsoftware.core.j2cs.ipz60c.a(((nsoftware.core.j2cs.ipz60c)bv.c(index)).f());
		if (addMetaInfDirectory && name.c("META-INF/"))
		{
			p(index);
			addMetaInfDirectory = false;
			ipz60x directory = new ipz60x(nsoftware.core.j2cs.ipz60c.a("META-INF/"));
			directory.a(jarExtraField);
			directory.b(8);
			directory.n();
			directory.g(16);
			writer.a(directory);
			writer.a();
			n(index);
		}
		else if (addDefaultManifest && name.c("META-INF/MANIFEST.MF"))
		{
			p(index);
			addDefaultManifest = false;
			ipz60x manifestEntry = new ipz60x(nsoftware.core.j2cs.ipz60c.a("META-INF/MANIFEST.MF"));
			manifestEntry.b(8);
			manifestEntry.n();
			writer.a(manifestEntry);
			byte[] content = DefaultManifestBytes();
			writer.a(content, 0, content.Length);
			writer.a();
			n(index);
		}
		else
		{
			base.a(index, writer);
		}
	}

	/// <summary>
	/// With a manifest path set and d clear, the manifest entry is extracted to that path, and an
	/// IOException goes to a(ex); otherwise the base extraction runs.
	/// </summary>
	protected internal override void a(int index)
	{
		nsoftware.core.j2cs.ipz60c name = nsoftware.core.j2cs.ipz60c.a(((nsoftware.core.j2cs.ipz60c)bv.c(index)).f());
		if (name.c("META-INF/MANIFEST.MF") || name.c("/META-INF/MANIFEST.MF"))
		{
			if (!manifest.c("") && !((ipz60a9)this).d)
			{
				try
				{
					a(manifest,  manifest,  cn.b(cn.c(index)),  cn.c(index).h(),  index);
				}
				catch (System.IO.IOException ex)
				{
					a(ex);
				}

				return;
			}
		}

		base.a(index);
	}

	/// <summary>
	/// Also clears the manifest path and re-applies "UTF-8" after the base reset.
	/// </summary>
	public override void e()
	{
		base.e();
		a(nsoftware.core.j2cs.ipz60c.a(""));
		p(nsoftware.core.j2cs.ipz60c.a("UTF-8"));
	}
}
}
