/*
 * Parses one XPath location step, such as "child::para[1]", "@id", ".." or the empty step between
 * "//", into an axis code, a node-test code with optional prefix and local name, and at most one
 * predicate child. It then evaluates that step over a list of DOM context nodes. CreateNode must
 * build the node before GetResList is called, because GetResList reads the axis and test fields
 * CreateNode set and the predicate stored as the first entry of m_listChilds. For each context
 * node, GetResList collects the axis nodes into a scratch list, filters them by the node test,
 * runs the predicate on them and appends the survivors to the result in context order.
 */
using System;
using SBUtils;
using SBLists;
using SBXMLDefs;
using SBXMLCore;

namespace SBXMLPath
{
	internal class TElStepNode : TElXPathNode
	{
		/// <summary>
		/// Axis code set by CreateNode. Values 1 to 13 follow the axis names in alphabetical order,
		/// from ancestor (1) to self (13); GetResList dispatches on it.
		/// </summary>
		private short m_nAxis;
		/// <summary>
		/// Node-test code: 1 name test, 2 comment(), 3 text(), 4 processing-instruction(), and 5
		/// node(), which keeps every axis node.
		/// </summary>
		private short m_nNodeTestType;
		/// <summary>
		/// Namespace prefix of a name test; for processing-instruction('x') it holds the literal
		/// target instead.
		/// </summary>
		private string m_sNodeTestNamePrefix;
		/// <summary>
		/// Local name of a name test, or "*" for a wildcard; empty for the other test kinds.
		/// </summary>
		private string m_sNodeTestNameLocalName;

		/// <summary>
		/// These defaults describe self::node(), the same settings CreateNode gives to ".".
		/// </summary>
		public TElStepNode(TElXPath XPath) : base(XPath)
		{
		    m_iNodeType = ((short)7);
		    m_nAxis = ((short)13);
		    m_nNodeTestType = ((short)5);
		    m_sNodeTestNamePrefix = SBXMLDefs.__Global.EmptyXMLString;
		    m_sNodeTestNameLocalName = SBXMLDefs.__Global.EmptyXMLString;
		}

		/// <summary>
		/// Releases both name strings before the base class cleanup.
		/// </summary>
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref m_sNodeTestNamePrefix);
			SBUtils.__Global.ReleaseString(ref m_sNodeTestNameLocalName);
			base.Destroy();
		}

		public static TElXPathNode CreateNode(string sQuery, TElXPath XPath)
		{
			TElXPathNode result = null;
			string sCur = null;
			Int32 Pos = 0;
			string sAxis = null;
			string sRest = null;
			string sPred = null;
			string sToken = null;
			string sValue = null;
			try
			{
				// Trimming first lets ".", ".." and the empty step compare exactly.
				sQuery = (TElXPathNode.CutSpaceHead(sQuery));
				sQuery = (TElXPathNode.CutSpaceTail(sQuery));
				sCur = sQuery;
				if (sCur == new string('.', 1))
				{
				    // "." becomes self::node().
				    result = new TElStepNode(XPath);
				    ((TElStepNode)result).m_nAxis = 13;
				    ((TElStepNode)result).m_nNodeTestType = 5;
				    ((TElStepNode)result).m_sNodeTestNamePrefix = "";
				    ((TElStepNode)result).m_sNodeTestNameLocalName = "";
				}
				else if (sCur == "..")
				{
				    // ".." becomes parent::node().
				    result = new TElStepNode(XPath);
				    ((TElStepNode)result).m_nAxis = 10;
				    ((TElStepNode)result).m_nNodeTestType = 5;
				    ((TElStepNode)result).m_sNodeTestNamePrefix = "";
				    ((TElStepNode)result).m_sNodeTestNameLocalName = "";
				}
				else if (sCur == "")
				{
				    // An empty step, as between the slashes of "//", becomes
				    // descendant-or-self::node().
				    result = new TElStepNode(XPath);
				    ((TElStepNode)result).m_nAxis = 6;
				    ((TElStepNode)result).m_nNodeTestType = 5;
				    ((TElStepNode)result).m_sNodeTestNamePrefix = "";
				    ((TElStepNode)result).m_sNodeTestNameLocalName = "";
				}
				else
				{
					// Looks for "::" only before the first '['. A single ':' also ends the search,
					// so a prefixed name like "a:b" is left whole for the node-test parser.
					sAxis = (((string)""));
					Pos = 0;
					for (Int32 stop = (__Global.ElLength(sCur) - 1), Pos_ctr = 0; ((stop>=0) && (Pos_ctr<=stop)); Pos++, Pos_ctr++)
					{
						if (sCur[Pos] == ':')
						{
							if ((Pos + 1 < __Global.ElLength(sCur)) && (sCur[Pos + 1] == ':'))
							{
							    // Example: "parent :: x" gives sAxis "parent" and sCur "x", after
							    // trimming both sides of the separator.
							    sAxis = (((string)TElXPathNode.CutSpaceTail(__Global.XElCopy(sCur, 0, Pos))));
							    sCur = ( TElXPathNode.CutSpaceHead(__Global.XElCopy(sCur, Pos + 2, __Global.ElLength(sCur) - (Pos + 1 + 1))));
							}
							break;
						}
						if (sCur[Pos] == '[')
						{
							break;
						}
					}
					result = new TElStepNode(XPath);
					if (__Global.ElLength(sAxis) > 0)
					{
						if (sAxis == "ancestor")
						{
						    ((TElStepNode)result).m_nAxis = 1;
						}
						else if (sAxis == "ancestor-or-self")
						{
						    ((TElStepNode)result).m_nAxis = 2;
						}
						else if (sAxis == "attribute")
						{
						    ((TElStepNode)result).m_nAxis = 3;
						}
						else if (sAxis == "child")
						{
						    ((TElStepNode)result).m_nAxis = 4;
						}
						else if (sAxis == "descendant")
						{
						    ((TElStepNode)result).m_nAxis = 5;
						}
						else if (sAxis == "descendant-or-self")
						{
						    ((TElStepNode)result).m_nAxis = 6;
						}
						else if (sAxis == "following")
						{
						    ((TElStepNode)result).m_nAxis = 7;
						}
						else if (sAxis == "following-sibling")
						{
						    ((TElStepNode)result).m_nAxis = 8;
						}
						else if (sAxis == "namespace")
						{
						    ((TElStepNode)result).m_nAxis = 9;
						}
						else if (sAxis == "parent")
						{
						    ((TElStepNode)result).m_nAxis = 10;
						}
						else if (sAxis == "preceding")
						{
						    ((TElStepNode)result).m_nAxis = 11;
						}
						else if (sAxis == "preceding-sibling")
						{
						    ((TElStepNode)result).m_nAxis = 12;
						}
						else if (sAxis == "self")
						{
						    ((TElStepNode)result).m_nAxis = 13;
						}
						else
						{
						    // An unknown axis name frees the new node and returns null.
						    object TempObj = result;
						    SBUtils.__Global.FreeAndNil(ref TempObj);
						    result = (TElXPathNode)TempObj;
						    return result;
						}
					}
					else
					{
						// Without an explicit axis, a leading '@' means the attribute axis and is
						// stripped; anything else defaults to child. sCur is not empty here, since
						// the empty step was handled above.
						if (sCur[0] == '@')
						{
						    ((TElStepNode)result).m_nAxis = 3;
						    sCur = ( TElXPathNode.CutSpaceHead(__Global.XElCopy(sCur, 1, __Global.ElLength(sCur) - 1)));
						}
						else
						{
						    ((TElStepNode)result).m_nAxis = 4;
						}
					}
					// Splits the rest at the first '['. The text before it is the node test, and
					// the bracketed remainder stays in sCur as predicate text.
					sPred = (((string)""));
					Pos = 0;
					for (Int32 stop = (__Global.ElLength(sCur) - 1), Pos_ctr = 0; ((stop>=0) && (Pos_ctr<=stop)); Pos++, Pos_ctr++)
					{
						if (sCur[Pos] == '[')
						{
							sPred = (((string)TElXPathNode.CutSpaceTail(__Global.XElCopy(sCur, 0, Pos))));
							sCur = (__Global.XElCopy(sCur, Pos, (__Global.ElLength(sCur) - Pos)));
							break;
						}
					}
					// No '[' found means the whole text is the node test and no predicate remains.
					if (__Global.ElLength(sPred) == 0)
					{
					    sPred = (((string)sCur));
					    sCur = (((string)""));
					}
					if (sPred == new string('*', 1))
					{
					    ((TElStepNode)result).m_nNodeTestType = 1;
					    ((TElStepNode)result).m_sNodeTestNamePrefix = "";
					    ((TElStepNode)result).m_sNodeTestNameLocalName = new string('*', 1);
					}
					else
					{
						// The node test must begin with an NCName; sRest receives what follows it.
						sToken = (((string)TElXPathNode.GetNCName(sPred, ref sRest)));
						sRest = (TElXPathNode.CutSpaceHead(sRest));
						if (__Global.ElLength(sToken) == 0)
						{
						    TElXPathNode.DestroyNode(result);
						    result = null;
						    return result;
						}
						// A bare name, e.g. "para", is a name test with no prefix.
						if (__Global.ElLength(sRest) == 0)
						{
						    ((TElStepNode)result).m_nNodeTestType = 1;
						    ((TElStepNode)result).m_sNodeTestNamePrefix = "";
						    ((TElStepNode)result).m_sNodeTestNameLocalName = sToken;
						}
						else if (sRest[0] == '(')
						{
							if (sRest[__Global.ElLength(sRest) - 1] == ')')
							{
								// Empty or all-space parentheses select the kind tests; any other
								// name followed by "()" is rejected.
								if ((__Global.ElLength(sRest) == 2) || (TElXPathNode.IsSpace(__Global.XElCopy(sRest, 1, __Global.ElLength(sRest) - 2))))
								{
									if (sToken == "comment")
									{
									    ((TElStepNode)result).m_nNodeTestType = 2;
									    ((TElStepNode)result).m_sNodeTestNamePrefix = "";
									    ((TElStepNode)result).m_sNodeTestNameLocalName = "";
									}
									else if (sToken == "text")
									{
									    ((TElStepNode)result).m_nNodeTestType = 3;
									    ((TElStepNode)result).m_sNodeTestNamePrefix = "";
									    ((TElStepNode)result).m_sNodeTestNameLocalName = "";
									}
									else if (sToken == "node")
									{
									    ((TElStepNode)result).m_nNodeTestType = 5;
									    ((TElStepNode)result).m_sNodeTestNamePrefix = "";
									    ((TElStepNode)result).m_sNodeTestNameLocalName = "";
									}
									else if (sToken == "processing-instruction")
									{
									    ((TElStepNode)result).m_nNodeTestType = 4;
									    ((TElStepNode)result).m_sNodeTestNamePrefix = "";
									    ((TElStepNode)result).m_sNodeTestNameLocalName = "";
									}
									else
									{
									    TElXPathNode.DestroyNode(result);
									    result = null;
									    return result;
									}
								}
								else
								{
									// Only processing-instruction accepts an argument: a non-empty
									// literal followed by exactly ")". For example,
									// processing-instruction('xsl') stores "xsl" in the prefix
									// field.
									if (sToken == "processing-instruction")
									{
										sRest = (__Global.XElCopy(sRest, 1, __Global.ElLength(sRest) - 1));
										if ((TElXPathNode.GetLiteral(sRest, ref sRest, ref sValue)) && (__Global.ElLength(sValue) > 0) && (sRest == new String(')', 1)))
										{
										    ((TElStepNode)result).m_nNodeTestType = 4;
										    ((TElStepNode)result).m_sNodeTestNamePrefix = sValue;
										    ((TElStepNode)result).m_sNodeTestNameLocalName = "";
										}
										else
										{
										    TElXPathNode.DestroyNode(result);
										    result = null;
										    return result;
										}
									}
									else
									{
									    TElXPathNode.DestroyNode(result);
									    result = null;
									    return result;
									}
								}
							}
						}
						else if (sRest[0] == ':')
						{
							// "pre:*" matches any name in the namespace bound to pre. Otherwise
							// the part after the colon must be an NCName, which gives the prefix
							// and local name.
							if (sRest == ":*")
							{
							    ((TElStepNode)result).m_nNodeTestType = 1;
							    ((TElStepNode)result).m_sNodeTestNamePrefix = sToken;
							    ((TElStepNode)result).m_sNodeTestNameLocalName = new string('*', 1);
							}
							else
							{
							    sValue = (((string)TElXPathNode.GetNCName(__Global.XElCopy(sRest, 1, __Global.ElLength(sRest) - 1), ref sRest)));
							    if (__Global.ElLength(sValue) > 0)
							    {
							        ((TElStepNode)result).m_nNodeTestType = 1;
							        ((TElStepNode)result).m_sNodeTestNamePrefix = sToken;
							        ((TElStepNode)result).m_sNodeTestNameLocalName = sValue;
							    }
							    else
							    {
							        TElXPathNode.DestroyNode(result);
							        result = null;
							        return result;
							    }
							}
						}
						else
						{
						    // Any other character after the name, as in "a b", makes the step
						    // invalid.
						    TElXPathNode.DestroyNode(result);
						    result = null;
						    return result;
						}
					}
					if (__Global.ElLength(sCur) > 0)
					{
						// The whole remaining predicate text is handed to one TElPredicateNode; if
						// it fails to parse, the step fails too.
						TElXPathNode Pred = TElPredicateNode.CreateNode(sCur, XPath);
						if (Pred == null)
						{
						    TElXPathNode.DestroyNode(result);
						    result = null;
						    return result;
						}
						result.m_listChilds.Add(Pred);
					}
				}
			}
			finally
			{
				// Strings are released on every exit, including the early returns.
				SBUtils.__Global.ReleaseString(ref sCur);
				SBUtils.__Global.ReleaseString(ref sAxis);
				SBUtils.__Global.ReleaseString(ref sRest);
				SBUtils.__Global.ReleaseString(ref sPred);
				SBUtils.__Global.ReleaseString(ref sToken);
				SBUtils.__Global.ReleaseString(ref sValue);
			}
			return result;
		}

		/// <summary>
		/// Evaluates the step for each node of List in order and concatenates the matches. Matches
		/// from different context nodes are appended without removing duplicates. Returns null when
		/// predicate evaluation fails.
		/// </summary>
		public ArrayList GetResList(ArrayList List)
		{
			TElStepNode n = this;
			ArrayList result = new ArrayList();
			Int32 Pos = 0;
			Int32 Cnt1 = 0;
			ArrayList Cur = null;
			ArrayList TempList = null;
			try
			{
				// Scratch list reused for every context node and freed in the finally block.
				Cur = (new ArrayList());
				for (Int32 stop = List.Count - 1, Pos_ctr = 0; ((stop >= 0) && (Pos_ctr <= stop)); Pos++, Pos_ctr++)
				{
					// Each axis helper adds the nodes reached from one context node to Cur.
					switch (m_nAxis)
					{
						case 1 :
							n.axis_ancestor((TElXMLDOMNode)List[Pos], Cur);
							break;
						case 2 :
							n.axis_ancestor_or_self((TElXMLDOMNode)List[Pos], Cur);
							break;
						case 3 :
							n.axis_attribute((TElXMLDOMNode)List[Pos], Cur);
							break;
						case 4 :
							n.axis_child((TElXMLDOMNode)List[Pos], Cur);
							break;
						case 5 :
							n.axis_descendant((TElXMLDOMNode)List[Pos], Cur);
							break;
						case 6 :
							n.axis_descendant_or_self((TElXMLDOMNode)List[Pos], Cur);
							break;
						case 7 :
							n.axis_following((TElXMLDOMNode)List[Pos], Cur);
							break;
						case 8 :
							n.axis_following_sibling((TElXMLDOMNode)List[Pos], Cur);
							break;
						case 9 :
							n.axis_namespace((TElXMLDOMNode)List[Pos], Cur);
							break;
						case 10 :
							n.axis_parent((TElXMLDOMNode)List[Pos], Cur);
							break;
						case 11 :
							n.axis_preceding((TElXMLDOMNode)List[Pos], Cur);
							break;
						case 12 :
							n.axis_preceding_sibling((TElXMLDOMNode)List[Pos], Cur);
							break;
						case 13 :
							n.axis_self((TElXMLDOMNode)List[Pos], Cur);
							break;
						default :
						    // The axis code is the same for every context node, so an unknown code
						    // returns the still-empty result on the first pass.
						    return result;
					}

					switch (m_nNodeTestType)
					{
						case 1 :
							// A bare "*" skips the name comparisons; every other name test filters
							// Cur.
							if ((__Global.ElLength(m_sNodeTestNamePrefix) != 0) || (m_sNodeTestNameLocalName != new string('*', 1)))
							{
								if (__Global.ElLength(m_sNodeTestNamePrefix) != 0)
								{
									if (m_sNodeTestNameLocalName == new string('*', 1))
									{
										// In-place compaction moves kept nodes down to index Cnt1
										// and cuts off the tail, preserving order. Example: Cur
										// [a,b,c] with b rejected ends as [a,c], with Cnt1 2 and
										// RemoveRange(2,1).
										Cnt1 = 0;
										for (Int32 stop_ctr = (Cur.Count - 1), Index = 0; ((stop_ctr>=0) && (Index<=stop_ctr)); Index++)
										{
											// The prefix is resolved against each candidate node,
											// so the binding in scope at that node decides the
											// match.
											if (((TElXMLDOMNode)(Cur[Index])).NamespaceURI == m_XPath.FindNamespace(m_sNodeTestNamePrefix, (TElXMLDOMNode)(Cur[Index])))
											{
											    Cur[Cnt1] = Cur[Index];
											    Cnt1++;
											}
										}
										Cur.RemoveRange(Cnt1, Cur.Count - Cnt1);
										// "pre:*" then also passes the list through ProcessType
										// with code 1, the same call used for a plain "*".
										n.ProcessType(((short)1), Cur);
									}
									else
									{
										Cnt1 = 0;
										for (Int32 stop_ctr = (Cur.Count - 1), Index = 0; ((stop_ctr>=0) && (Index<=stop_ctr)); Index++)
										{
											if ((((TElXMLDOMNode)(Cur[Index])).LocalName == m_sNodeTestNameLocalName) && (((TElXMLDOMNode)(Cur[Index])).NamespaceURI == m_XPath.FindNamespace(m_sNodeTestNamePrefix, (TElXMLDOMNode)(Cur[Index]))))
											{
											    Cur[Cnt1] = Cur[Index];
											    Cnt1++;
											}
										}
										Cur.RemoveRange(Cnt1, Cur.Count - Cnt1);
									}
								}
								else
								{
									Cnt1 = 0;
									for (Int32 stop_ctr = (Cur.Count - 1), Index = 0; ((stop_ctr>=0) && (Index<=stop_ctr)); Index++)
									{
										// An unprefixed name must match both the local name and
										// the namespace FindNamespace returns for the empty
										// prefix.
										if ((((TElXMLDOMNode)(Cur[Index])).LocalName == m_sNodeTestNameLocalName) && (((TElXMLDOMNode)(Cur[Index])).NamespaceURI == m_XPath.FindNamespace("")))
										{
										    Cur[Cnt1] = Cur[Index];
										    Cnt1++;
										}
									}
									Cur.RemoveRange(Cnt1, Cur.Count - Cnt1);
								}
							}
							else if (m_sNodeTestNameLocalName == new string('*', 1))
							{
								// A plain "*" on the attribute or namespace axis keeps every node
								// those axes returned. On other axes it is filtered with
								// ProcessType code 1.
								if ((m_nAxis != 3) && (m_nAxis != 9))
								{
								    n.ProcessType(((short)1), Cur);
								}
							}
							break;
						case 2 :
						    // comment() passes code 8 and processing-instruction() passes code 7
						    // to ProcessType. text() uses its own helper, and node() keeps
						    // everything.
						    n.ProcessType(((short)8), Cur);
						    break;
						case 3 :
						    n.ProcessTextType(Cur);
						    break;
						case 4 :
						    n.ProcessType(((short)7), Cur);
						    break;
						case 5 :
						    break;
					}

					// Empty axis results are skipped, so the predicate runs only on non-empty
					// sets.
					if (Cur.Count > 0)
					{
						if (m_listChilds.Count > 0)
						{
						    // The predicate is applied separately to the nodes from each context
						    // node, not to the combined result.
						    TempList = (((TElPredicateNode)(m_listChilds[0])).GetResList(Cur));
						    Cur.Clear();
						    if (TempList == null)
						    {
						        // A failed predicate discards everything collected and returns
						        // null; the finally block still frees Cur.
						        object TempObj = result;
						        SBUtils.__Global.FreeAndNil(ref TempObj);
						        result = (ArrayList)TempObj;
						        return result;
						    }
							for (Int32 stop_ctr = (TempList.Count - 1), Cnt1_ctr = 0; ((stop_ctr>=0) && (Cnt1_ctr<=stop_ctr)); Cnt1_ctr++)
								result.Add(TempList[Cnt1_ctr]);
							{
								// The predicate's list is freed once its nodes are copied into the
								// result.
								object TempObj = TempList;
								SBUtils.__Global.FreeAndNil(ref TempObj);
								TempList = (ArrayList)TempObj;
							}
						}
						else
						{
							for (Int32 stop_ctr = (Cur.Count - 1), Cnt1_ctr = 0; ((stop_ctr>=0) && (Cnt1_ctr<=stop_ctr)); Cnt1_ctr++)
								result.Add(Cur[Cnt1_ctr]);
							// Clearing keeps Cur empty for the next context node's axis call.
							Cur.Clear();
						}
					}
				}
			}
			finally
			{
				object TempObj_ = Cur;
				SBUtils.__Global.FreeAndNil(ref TempObj_);
				Cur = (ArrayList)TempObj_;
			}
			return result;
		}
	}
}
