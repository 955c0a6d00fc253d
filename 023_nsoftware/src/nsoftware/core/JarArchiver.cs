/*
 * Extends ipz72be with jar handling. Before y runs the base step, it makes sure a META-INF/
 * directory entry and a META-INF/MANIFEST.MF entry sit at the front of the parallel lists da, db,
 * dc and dt, and it flags which of them need special output. The override of c then writes those
 * flagged entries itself, and ae substitutes the stored manifest text for the manifest entry.
 * After base.ab, ab copies the manifest value out of the entry list, and v clears it again.
 */
using System;
using nsoftware.core.j2cs;

namespace nsoftware.core {
class JarArchiver:ipz72be{
	/// <summary>
	/// Four fixed bytes attached as the extra field of the META-INF/ entry written in c.
	/// </summary>
	private byte[] jarExtraField;
	private bool writeDirectoryEntry;
	private bool writeDefaultManifest;
	private void InitJarExtraField(){
		jarExtraField=new byte[4];
		jarExtraField[0]=254;
		jarExtraField[1]=202;
		jarExtraField[2]=0;
		jarExtraField[3]=0;
	}
	
private j2cs.ipz72i manifest=j2cs.ipz72i.a("");
   public JarArchiver(Object initialValue,Object context):base(new Object(),
                context)
   {
       InitJarExtraField();
       s(j2cs.ipz72i.a("UTF-8"));
       if ((initialValue is ipz72i))
       {
           co=(ipz72i)initialValue;
       }
   }
   private byte[] GetDefaultManifest()
   {
       j2cs.ipz72i text=j2cs.ipz72i.a("Manifest-Version: 1.0\n\n");
       byte[] bytes=ipz72a1.b(text);
       return bytes;
   }
   public j2cs.ipz72i c()
   {
       j2cs.ipz72i result=manifest;
       return result;
   }
   public void a(j2cs.ipz72i value)
   {
       if (cm==2)
       {
           e(125,j2cs.ipz72i.a("Component is busy."));
       }
       manifest=n(value);
   }
   public override void y()
   {
       if (al())
       {
           e(125,j2cs.ipz72i.a("Component is busy."));
       }
       // Both indexes stay -1 until a match is found, and the loop stops as soon as both are set.
       // Names with or without a leading slash both count.
       int dirIndex=-1;
       int manifestIndex=-1;
       for (int i=0;i<cz&&(dirIndex==-1||manifestIndex==-1);i++)
       {
           nsoftware.core.j2cs.ipz72i name=(ipz72i)da.c(i);
           if (name.d().Equals("META-INF/"))
           {
               dirIndex=i;
           }
           else if (name.d().Equals("/META-INF/"))
           {
               dirIndex=i;
           }
           else if (name.d().Equals("META-INF/MANIFEST.MF")||name.d().Equals("/META-INF/MANIFEST.MF"))
           {
               manifestIndex=i;
           }
       }
       if (manifestIndex==-1)
       {
           // Inserting at index 0 of all four lists together keeps them aligned by position, and
           // cz grows with each insertion.
           da.b(0,new ipz72i("META-INF/MANIFEST.MF"));
           db.b(0,new ipz72i(j2cs.ipz72i.a(manifest)));
           dc.b(0,new ipz72b6(32));
           dt.b(0,new ipz72i(""));
           cz++;
           manifestIndex=0;
       }
       // The directory goes in front of the manifest, so the manifest moves down one place. With
       // only a.txt present, the list becomes META-INF/, META-INF/MANIFEST.MF, a.txt, and
       // manifestIndex goes from 0 to 1.
       if (dirIndex==-1)
       {
           da.b(0,new ipz72i("META-INF/"));
           db.b(0,new ipz72i(""));
           dc.b(0,new ipz72b6(16));
           dt.b(0,new ipz72i(""));
           cz++;
           manifestIndex++;
       }
       if (!manifest.c(""))
       {
           db.a(manifestIndex,manifest);
       }
       writeDirectoryEntry=true;
       // Set when the stored manifest value tests equal to "" through c, so that c(index,output)
       // emits the built-in Manifest-Version text for that entry.
       writeDefaultManifest=((ipz72i)db.c(manifestIndex)).c("");
       base.y();
   }
   public override void ab()
   {
       base.ab();
       manifest=j2cs.ipz72i.a("");
       for (int i=0;i<cz;i++)
       {
           nsoftware.core.j2cs.ipz72i name=j2cs.ipz72i.a(((ipz72i)da.c(i)).d());
           if (name.c("META-INF/MANIFEST.MF")||name.c("/META-INF/MANIFEST.MF"))
           {
               manifest=(ipz72i)db.c(i);
               return;
           }
       }
       // Reached only when no entry name matches either manifest path.
       e(120,j2cs.ipz72i.a("The jar file does not contain a manifest."));
   }
   protected internal override void c(int index,ipz72ar output)
   {
       nsoftware.core.j2cs.ipz72i name=j2cs.ipz72i.a(((ipz72i)da.c(index)).d());
       if (writeDirectoryEntry&&name.c("META-INF/"))
       {
           m(index);
           // Each flag is cleared after its first use, so a later entry with the same name goes to
           // base.c.
           writeDirectoryEntry=false;
           ipz72a dirEntry=new ipz72a(j2cs.ipz72i.a("META-INF/"));
           dirEntry.b(jarExtraField);
           dirEntry.f(8);
           dirEntry.n();
           dirEntry.c(16);
           output.l(dirEntry);
           output.m();
           l(index);
       }
       else if (writeDefaultManifest&&name.c("META-INF/MANIFEST.MF"))
       {
           m(index);
           writeDefaultManifest=false;
           ipz72a manifestEntry=new ipz72a(j2cs.ipz72i.a("META-INF/MANIFEST.MF"));
           manifestEntry.f(8);
           manifestEntry.n();
           output.l(manifestEntry);
           byte[] content=GetDefaultManifest();
           output.@as(content,0,content.Length);
           output.m();
           l(index);
       }
       else
       {
           base.c(index,output);
       }
   }
   protected internal override void ae(int index)
   {
       nsoftware.core.j2cs.ipz72i name=j2cs.ipz72i.a(((ipz72i)da.c(index)).d());
       if (name.c("META-INF/MANIFEST.MF")||name.c("/META-INF/MANIFEST.MF"))
       {
           // Only a non-empty manifest with d false takes this path; otherwise the entry is
           // handled by base.ae.
           if (!manifest.c("")&&!(this.d))
           {
               try
               {
                   a(manifest,manifest,dr.c(index),dr.b(index).l(),index);
               }
               catch (System.IO.IOException ex)
               {
                   a(ex);
               }
               return;
           }
       }
       base.ae(index);
   }
   public override void v()
   {
       base.v();
       this.a(j2cs.ipz72i.a(""));
       s(j2cs.ipz72i.a("UTF-8"));
   }
}

}
