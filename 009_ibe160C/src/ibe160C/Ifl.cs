/*
 * Turns a record definition file into an EdifactMessageDescriptor. Ifv parses the file into an
 * Iff. This class then sets the standard name from its numeric standard, copies the document type
 * and version, names the descriptor from them and walks the Ifu structure tree. Each structure
 * node becomes a segment whose fields come from the record block with the same tag, and a node
 * with children becomes a loop that holds that segment and its descendants.
 */
using ibe160C;
using System;
using System.Collections;

namespace ibe160C
{
	/**
	 * Scans a Record Definition file and builds an EdifactMessageDescriptor definition.
	 */
	sealed class Ifl : uK
	{

		// ***************************************************************************
		// Constructors
		public Ifl() {}
		// ***************************************************************************

		public EdifactMessageDescriptor K(string fileName)
		{
			Iff definition = Ifv.m(fileName);
			EdifactMessageDescriptor structure = new EdifactMessageDescriptor();
			// Standard 1 gives "EFACT" and 0 gives "X12"; any other value sets no standard here.
			switch (definition.P())
			{
				case 1 :
					structure.m("EFACT");
					break;
				case 0 :
					structure.m("X12");
					break;
			}
			structure.w(definition.F());
			structure.o(definition.G());
			// The name joins the three values read back through v, C and o with underscores.
			structure.QI(structure.v() + "_" + structure.C() + "_" + structure.o());

			addRoot(structure, definition, definition.d());
			return structure;
		}

		/*
		 * Builds the root segment followed by its child segments.
		 */
		private void addRoot(IlP parent, Iff definition, Ifu root)
		{
			EdifactSegment segment = new EdifactSegment();
			segment.QI(Iul.e(names, root.P(), false));
			segment.F(root.P());
			segment.QY(root.m());
			segment.QN(root.C());

			IfE record = definition.G(root.P());
			// Every segment tag in the structure must have a record block, or the build stops with
			// an error naming the tag.
			if(record == null)
			{
				throw Iul.wj("Could not find segment " + root.P());
			}

			addElements(segment, record);

			// The root segment and its children are added to the descriptor side by side, not
			// nested in a loop.
			parent.QD(segment);
			EngineArrayList children = root.q();
			// The last child is read without a size check, so the root must have at least one
			// child. Each child goes through addSegment once.
			for(int index = 0;index < children.j() - 1;index++)
			{
				Ifu child = (Ifu)children.T(index);
				this.addSegment(parent, definition, child);
			}
			Ifu last = (Ifu)children.T(children.j() - 1);
			this.addSegment(parent, definition, last);
		}

		private void addSegment(IlP parent, Iff definition, Ifu node)
		{
			EdifactSegment segment = new EdifactSegment();
			segment.QY(node.m());
			segment.QN(node.C());
			segment.F(node.P());
			segment.QI(Iul.e(names, node.P(), false));

			// A node with children becomes a loop that takes the node's occurrence limits, and the
			// segment inside it is fixed to one occurrence. For example, a node with MIN 0 and MAX
			// 200 gives a loop of 0 to 200 holding the segment at 1 to 1, followed by its
			// children.
			if(node.e())
			{
				IJq loop = new IJq();
				loop.QI(Iul.e(names, node.P() + "Loop", true));
				loop.QN(node.C());
				loop.QY(node.m());

				segment.QY(1);
				segment.QN(1);
				parent.QD(loop);
				// The segment and all its children are added to the loop instead of the original
				// parent.
				parent = loop;
			}
			IfE record = definition.G(node.P());
			if(record == null)
			{
				throw Iul.wj("Could not find segment " + node.P());
			}
			addElements(segment, record);
			parent.QD(segment);
			if(node.e())
			{
				EngineArrayList children = node.q();
				for(int index = 0;index < children.j();index++)
				{
					Ifu child = (Ifu)children.T(index);
					this.addSegment(parent, definition, child);
				}
			}
		}

		/*
		 * Builds the element list of a segment.
		 */
		private void addElements(EdifactSegment segment, IfE record)
		{
			EngineArrayList elements = record.K();
			for(int index = 0;index < elements.j();index++)
			{
				IfA element = (IfA)elements.T(index);
				IvA field;
				// Fields for which Iul.T("BOTSID", name) is true are left out of the segment.
				if(Iul.T("BOTSID", element.x()))
				{
					continue;
				}
				if(element.w())
				{
					field = buildComposite(element);
				}
				else
				{
					field = this.buildElement(element);
				}
				segment.d(field);
			}
		}

		private Ivf buildComposite(IfA element)
		{
			Ivf composite = new Ivf();
			composite.b(this.toId(element.x()));
			composite.S(this.requirement(element.d()));
			EngineArrayList children = element.e();
			for(int index = 0;index < children.j();index++)
			{
				IfA child = (IfA)children.T(index);
				IJO component = this.buildElement(child);
				((IvA) component).b(Iul.C(composite.K(), index + 1));
				composite.m(component);
			}
			return composite;
		}

		private IJO buildElement(IfA element)
		{
			IJO field = new IJO();
			((IvA) field).b(this.toId(element.x()));
			field.w(element.m());
			field.A(element.j());
			field.m(Iul.b(element.v()));
			field.S(this.requirement(element.d()));
			return field;
		}

		/**
		 * Replaces '#' with '_' in element names.
		 */
		private string toId(string name)
		{
			return name.Replace('#', '_');
		}

		/// <summary>
		/// Only usage 'M' gives 1; any other usage character gives 0.
		/// </summary>
		private int requirement(char usage)
		{
			if(usage == 'M') return 1;
			return 0;
		}

		/*
		=============================
		  Instance properties
		=============================
		*/
		private System.Collections.Hashtable names = new System.Collections.Hashtable();
	}
}
