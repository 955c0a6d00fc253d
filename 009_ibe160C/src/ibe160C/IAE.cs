/*
 * Tracks whether streamed elements match one XPath-like expression. NoteXPath parses the text into
 * one of three forms, chosen by checks on the trimmed copy: a single IAv step for the IDXPATH or
 * LOCPATH form, or a list of IAv steps split on "/" for LOCPATH2AND3. Blank text or a lone "/"
 * selects ERROR. For the multi-step form, OctetStreamPop must be called for each new element
 * before XPathEvaluate. It keeps m_InputSteps in line with the element's ancestors, and
 * XPathEvaluate then tests the newest entry's step and pushes a further entry on a partial match.
 */
namespace ibe160C 
{
	// Evaluates a simple XPath expression against the elements of a document as they are streamed.
	internal sealed class IAE 
	{
		private const int IDXPATH = 0;
		private const int LOCPATH = 1;
		private const int LOCPATH2AND3 = 2;
		private const int ERROR = 3;

		private int m_iState;
		private ut m_sXPath = new ut();
		private IAv m_xpStep = new IAv();
		/// <summary>
		/// One IAl per ancestor that has matched a step, ordered outermost first; each entry
		/// records the step index reached.
		/// </summary>
		private CI m_InputSteps = new CI();
		private CI m_cXPath = new CI();
		
		//-------------------------------------------------------------------
		public IAE()
		{
			this.Initialize();
		}

		//-------------------------------------------------------------------
		public void Initialize() 
		{
			this.m_iState = IAE.IDXPATH;
			this.m_sXPath.C();
			this.m_xpStep.T();
			this.m_InputSteps.Clear();
			this.m_cXPath.Clear();
		}

		//-------------------------------------------------------------------
		public string GetNormalized()
		{
			// Returns the path text exactly as given to NoteXPath, without the y() applied to
			// locPath.
			return this.m_sXPath.x();
		}

		//-------------------------------------------------------------------
		public int NoteXPath(string sPath)
		{
			this.Initialize();

			// internal use string representing the XPath
			ut locPath = new ut();
			locPath.H(sPath);
			locPath.y();

			// the original form of the XPath
			this.m_sXPath.H(sPath); 

			int iResult = 0;

			if (locPath.w() == 0 || locPath.K("/"))
			{
				this.m_iState = IAE.ERROR;
			}
			else if (locPath.l("@"))
			{
				// an ID step
				iResult = this.m_xpStep.b(sPath);
				if (iResult == 0) this.m_iState = IAE.IDXPATH;
			}
			else if (locPath.l("/"))
			{
				// tokenize the XPath into steps
				ut sTmpPath = new ut();
				Jb st = new Jb();
				st.U(sPath, "/");
				while (st.T())
				{
					sTmpPath.H(st.F());
					sTmpPath.y();

					// handle one step at a time
					if (sTmpPath.w() > 0)
					{
						IAv xpTmpStep = new IAv();
						iResult = xpTmpStep.b(sTmpPath.x());
						if (iResult != 0)
						{
							// A step that fails to parse ends NoteXPath with its code; steps
							// parsed before it stay in m_cXPath.
							return iResult;
						}
						this.m_cXPath.Add(xpTmpStep);
					}
				}
				if (iResult == 0) this.m_iState = IAE.LOCPATH2AND3;
			}
			else
			{
				iResult = this.m_xpStep.b(sPath);
				// A single step for which C() or b() holds is rejected with result 1, leaving the
				// state that Initialize set.
				if (this.m_xpStep.C() || this.m_xpStep.b()) iResult = 1;
				if (iResult == 0) this.m_iState = IAE.LOCPATH;
			}
			return iResult;
		}

		//-------------------------------------------------------------------
		public bool XPathEvaluate(IAA node)
		{
			if (this.m_iState == IAE.ERROR)
			{
				// A filter in the ERROR state reports a match for every element.
				return true;
			}
			
			if (this.m_iState == IAE.IDXPATH)
			{
				return this.m_xpStep.S(node);
			}

			if (this.m_iState == IAE.LOCPATH)
			{
				return this.m_xpStep.n(node);
			}

			if (this.m_iState == IAE.LOCPATH2AND3)
			{
				// Only the newest m_InputSteps entry is consulted, which is the deepest ancestor
				// that has matched so far.
				if (this.m_InputSteps.j() == 0) return false;

				IAl inpStep = (IAl) this.m_InputSteps.r();
				if (inpStep.F() == null)
				{
					// An entry whose F() is null reports a match only once its index is at or past
					// the step count.
					if (inpStep.x() >= this.m_cXPath.j()) return true;
				}
				else
				{
					IAv xpStep = (IAv) this.m_cXPath.T(inpStep.x());
					if (inpStep.i(node, xpStep))
					{
						// Matching the last step completes the path. For "/a/b" with two steps,
						// matching index 1 returns true, while matching index 0 pushes a new entry
						// at index 1 for the children.
						if (inpStep.x() == this.m_cXPath.j() - 1) return true;

						IAl inpTmpStep = new IAl();
						inpTmpStep.C(node);
						inpTmpStep.v(inpStep.x() + 1);
						if (this.m_cXPath.j() > inpStep.x() + 1)
						{
							IAv xpTmpStep = (IAv) this.m_cXPath.T(inpStep.x() + 1);
							inpTmpStep.w(xpTmpStep.P());
						}
						this.m_InputSteps.Add(inpTmpStep);
					}
				}
			}

			return false;
		}

		//-------------------------------------------------------------------
		public void OctetStreamPop(IAA prevNode, IAA postNode)
		{
			// The single-step forms keep no per-element state.
			if (this.m_iState != IAE.LOCPATH2AND3) return;

			if (prevNode == null)
			{
				// start listening from the first step
				this.m_InputSteps.Clear();
				IAl tmpStep = new IAl();
				tmpStep.C(postNode);
				IAv xpStep = (IAv) this.m_cXPath.T(0);
				bool bMatched = false;
				// For the first element, a step where C() or b() holds is seeded at index 0, so
				// the XPathEvaluate call that follows tests that step on this same element. A step
				// that n accepts is seeded at index 1, so the next element is tested against the
				// second step.
				if (xpStep.C() || xpStep.b())
				{
					tmpStep.v(0);
					bMatched = true;
				}
				else if (xpStep.n(postNode))
				{
					tmpStep.v(1);
					bMatched = true;
				}
				if (this.m_cXPath.j() > 1)
				{
					IAv xpNextStep = (IAv) this.m_cXPath.T(1);
					tmpStep.w(xpNextStep.P());
				}
				// If neither check holds, m_InputSteps stays empty and XPathEvaluate returns false
				// until the next call with a null prevNode.
				if (bMatched)
				{
					this.m_InputSteps.Add(tmpStep);
				}
			}
			else
			{
				// drop every step above the one that holds prevNode
				for (int i = 0; i < this.m_InputSteps.j(); i++)
				{
					IAl inpStep = (IAl) this.m_InputSteps.T(i);
					if (object.ReferenceEquals(inpStep.S(), prevNode))
					{
						// The found entry is moved to postNode with b, so the new element's
						// children can find it as their parent.
						inpStep.b(postNode);
						for (int k = this.m_InputSteps.j() - 1; k > i; k--)
						{
							this.m_InputSteps.y(k);
						}
					}
				}
			}
		}
	}
}
