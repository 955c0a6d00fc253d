/*
 * Tokenizes XML markup incrementally as a resumable state machine. iAB reads characters from Q at
 * lvz up to end and keeps its scanner state in lve, so when input runs out mid-token it returns,
 * and a later call continues in the same state. Text, entity references, start and end tags,
 * attributes, comments, processing instructions, bracketed sections and declarations each have
 * their own states. Before each awaited callback (XC, Wj, WE, Xk, Xe and others), start and end
 * offsets are stored in fields such as D, lwa, lwb, lwc, lwd and lwe. Attribute values that
 * contain entities are assembled through lwf.
 */
using System;
using System.Threading.Tasks;

namespace ixdeZo
{
	internal partial class dFV : Md
	{
		#pragma warning disable 0219

    /// <summary>
    /// end is the exclusive limit for reads from Q. Each state checks lvz==end before reading and
    /// returns, leaving lve, lvz and the offset fields as they are so the next call resumes there.
    /// A return at end skips the final pZ call, which runs only after lwo turns true.
    /// </summary>
    private async global::System.Threading.Tasks.Task iAB(int end)
{
  // These locals are recomputed on every step and are lost on return, so anything a state needs
  // after a pause is kept in fields instead.
  char ch;
  int state;
  bool endTagNext;
  char textChar;
  string entityText;
  char declChar;
  char dtdChar;
  char markupChar;
  bool isSpace;
  bool isClose;
  bool isEquals;
  bool isSlash;
  char afterNameChar;
  char valueStart;
  bool isTagEnd;
  bool selfClosing;
  char quoteChar;
  bool leaveLoop;

  while (!lwo) {
    if (lvz == end) return;
    // One character is consumed before dispatch. A state that only changes lve and breaks leaves
    // the next character to this read. States that must re-examine the current character in a new
    // state either step lvz back by one or jump with goto case, so ch is reused without a read.
    ch = Q[lvz++]; state = lve; switch (state) {
            case 8:
            // State 8 follows a finished construct and first skips characters whose A entry has
            // flag 1, then decides whether a text run begins.
            while ((A[ch]&1)!=0)
            {
                if (lvz==end) return;

                ch = Q[lvz++];
            }


            // When lvx is false, any character starts the run; with lvx set, only '<' does.
            if ((ch=='<')||!lvx)
            {
                // endTagNext needs the '/' to be in Q already (lvz<end), so a buffer ending right
                // after '<' gives false. Example: with lvx true, lwq 1 and "</" at the current
                // position, it is true, and with L also true XC receives 0 instead of 1.
                endTagNext = lvx&&ch=='<'&&lvz<end&&Q[lvz]=='/'&&lwq==1;
                D=lvz-1;
                lwb = lvz-1;
                lwc = lvz-1;
                await XC((endTagNext&&L)?0:1);
            }
            // Falls into state 0 with the same ch, so the character that ended the skip is handled
            // at once as text or markup.
            lve = 0;

            goto case 0; case 0: 
            leaveLoop = false;
            while (!leaveLoop)
            {
                textChar = ch;
                switch (textChar)
                {
                        
            // An ampersand opens an entity reference only when lwi is false. W records the
            // position right after '&', where the name starts.
            case '&':
                      if (!(lwi)) {
                      lwb = lvz - 1;
                      W = lvz;
                      lve = 14;
                      leaveLoop = true;
                      }
                      break;
                      
            // lwc is set past the '<' and XC(2) is awaited before switching to state 2, which
            // decides whether this really is markup. lvq gets a new dSJ unless lwk is set.
            case '<':
                      D = lvz - 1;
                      lwb = lvz - 1;
                      lwc = lvz;
                      await XC(2);
                      lve = 2;
                      lvk = true;
                      if (!(lwk)) lvq = new dSJ();
                      leaveLoop = true;
                      break;
            
            // Newlines matter only when lvw is set. D and lwb then point just past the '\n' for
            // XC(3).
            case '\n':
                      if (!(lvw)) break;
                      D = lvz;
                      lwb = lvz;
                      await XC(3);
                      break;
            
                        
                        default: break;
                }
                
                // Once a branch picks a new state, no further character is read here; the main
                // loop reads the next one.
                if (!leaveLoop)
                {
                    if (lvz==end) return;
                    ch = Q[lvz++];
                }
            }
            
            break;
            
            
            case 14:
            while (lve==14)
            {
                // The entity name runs over characters with A flag 4 and '#'. The first other
                // character ends it and is passed to XP as the terminator.
                if ((A[ch]&4)!=0||ch=='#')
                {
                    if (lvz==end) return;

                    ch = Q[lvz++];
                    continue;
                }

                // lwe marks the terminator and D the position after it. XC(0) is awaited before
                // XP, and lwb moves past the terminator before Xa receives the text XP returned.
                D=lvz;
                lwe = lvz-1;
                await XC(0);
                entityText = await XP(ch);
                              
                lwb = lvz;
                await Xa(entityText);
      
                lve=0;
                // If the terminator was not ';', it is not part of the entity. Stepping lvz back
                // makes state 0 read it again, so a '<' right after "&amp" still opens a tag.
                if (ch!=';')
                {
                  lwa -= 1;
                  lvz -= 1;
                  break;
                }
            }
            
            break;
            
            
            case 15:
            // State 15 handles an entity inside an unquoted value. The raw stretch from lwc to lwd
            // is passed through s to lwf.CL only when lwd is past lwc, and the entity text follows
            // it. The scan then returns to state 7.
            while (lve==15)
            {
                if ((A[ch]&4)!=0||ch=='#')
                {
                    if (lvz==end) return;

                    ch = Q[lvz++];
                    continue;
                }

                D=lvz;
                lwe = lvz-1;
                entityText = await XP(ch);
                
                if (lwd>lwc) lwf.CL(s(lwc,lwd));
                lwf.CL(entityText);
                
                lve=7;
                // With ';' the value resumes after it (lwc=lvz). Otherwise the terminator is
                // reread in state 7 and lwc is left unchanged.
                if (ch!=';')
                {
                  lvz -= 1;
                  break;
                }
                lwc = lvz;
            }
            
            break;
            
            
            case 16:
            // Same steps as state 15, but for a single-quoted value and returning to state 11.
            // Here the stretch before the entity is always passed to s and lwf.CL, without the
            // lwd>lwc check.
            while (lve==16)
            {
                if ((A[ch]&4)!=0||ch=='#')
                {
                    if (lvz==end) return;

                    ch = Q[lvz++];
                    continue;
                }

                D=lvz;
                lwe = lvz-1;
                entityText = await XP(ch);
                
                lwf.CL(s(lwc,lwd));
                lwf.CL(entityText);
                
                // Example: in the value 'a&amp;b' with the quote at 0, lwc is 1 and lwd is 2 (the
                // '&'). After "amp", ch is ';' at 6, so lwe is 6 and s receives (1,2). Then lwc
                // and lwd become 6, and lwc finally moves to 7, the 'b'. Without a ';', lwc stays
                // on the terminator, so the terminator starts the next stretch.
                lwc   = ( lwd   = lwe   );
                lve=11;
                if (ch!=';')
                {
                  lvz -= 1;
                  break;
                }
                lwc = lvz;
            }
            
            break;
            
            
            case 17:
            // Mirror of state 16 for a double-quoted value, returning to state 12.
            while (lve==17)
            {
                if ((A[ch]&4)!=0||ch=='#')
                {
                    if (lvz==end) return;

                    ch = Q[lvz++];
                    continue;
                }

                D=lvz;
                lwe = lvz-1;
                entityText = await XP(ch);
                
                lwf.CL(s(lwc,lwd));
                lwf.CL(entityText);
                
                lwc   = ( lwd   = lwe   );
                lve=12;
                if (ch!=';')
                {
                  lvz -= 1;
                  break;
                }
                lwc = lvz;
            }
            
            break;
            
            
            case 21:
            while (lve==21)
            {
                // State 21 scans a processing instruction until a '>' directly after '?'. lwd
                // marks the '?', so the closing pair lies outside the span set for Wo.
                if ((ch=='>')&&(Q[lvz-2]=='?'))
                {
                    D=lvz;
                    lwd = lvz-2;
                    await Wo();
                    lve=8;
                    break;
                }

                if (lvz==end) return;

                ch = Q[lvz++];
            }
            
            break;
            
            
            case 19:
            
            // State 19 expects the second '-' of a comment opener; lwc then marks where the
            // comment body starts.
            if (ch=='-')
            {
              lwc = lvz;
              lve = 20;
              break;
            }
            // Ops..technically this is an error.
            //  We must have two dashes.
            lve = 23;
            break;
            
            
            case 20:
            // The body is scanned for '-', and state 30 checks whether the next character is
            // another dash.
            while (lve==20)
            {
                if(ch=='-')
                {
                    lve=30;
                    break;
                }

                if (lvz==end) return;

                ch = Q[lvz++];
            }
            break;
            
            
            case 30:
            // A lone dash inside the body returns to state 20, which reads on.
            if (ch=='-')
            {
              lve=31;
              break;
            }

            lve=20;
            break;
            
            
            // With lvl set, a "---" run stays in dash matching, and whitespace after "--" still
            // reports the comment; the scan then stays in state 31.
            case 31:
            if (lvl)
            {
                if (ch=='-')
                {
                  lve=31;
                  break;
                }
                else if (Char.IsWhiteSpace(ch))
                {
                  // The report happens only when both characters before the whitespace are dashes;
                  // lwd then points at the first of them.
                  if ((Q[lvz-3]=='-')&&(Q[lvz-2]=='-'))
                  {
                    D=lvz;
                    lwd = lvz-3;
                    await Wc();
                  }
                  break;
                }
            }
            

            // Reached without lvl, or with lvl when ch is neither '-' nor whitespace. In these
            // cases '>' must follow "--": lwd points at the first of those dashes for Wc, and any
            // other character throws dxQ 204.
            if (lve==31) 
            {
                if (ch=='>')
                {
                  D=lvz;
                  lwd = lvz-3;
                  
                  await Wc();
                  
                  lwa = lvz;
                  lve=8;
                }
                else throw( new dxQ(204,"Invalid XML: extra characters in comment declaration."));
            }
            break;
            
            
            case 25:
            while (lve==25)
            {
                // State 25 follows "<![". A second '[' moves to state 24, with lwa after that
                // bracket and lwd on it. "]>" ends the section here through WH and returns to text
                // state 0.
                if (ch=='[')
                {
                  lve=24;
                  lwa = lvz;
                  lwd = lvz-1;
                  break;
                }
                if ((ch=='>')&&(Q[lvz-2]==']'))
                {
                  D=lvz;
                  lwd = lvz-2;
                  await WH();
                  lve=0;
                  break;
                }
                if(lvz==end) return;

                ch = Q[lvz++];
            }
            break;
            
            
            case 24:
            while (lve==24)
            {
                // State 24 ends only at "]]>", found by looking back two and three positions. lwb
                // marks the first ']' before WH is awaited, and scanning goes back to state 0
                // rather than 8.
                if ((ch=='>')&&(Q[lvz-2]==']')&&(Q[lvz-3]==']'))
                {
                  D=lvz;
                  lwb = lvz-3;
                  await WH();
                  
                  lve = 0;
                  break;
                }
                if (lvz==end) return;

                ch = Q[lvz++];
            }
            break;
            
            
            case 22: 
            declChar = ch;
            
            // After "<!", the next character picks the construct: '[' is a bracketed section with
            // lwc after it, and '-' is a comment. '>' is an empty declaration, which is just
            // skipped. Anything else is a declaration handled in state 23.
            switch (declChar)
            {
                      case '[':
                                lwc = lvz;
                                lve = 25;
                                break;
              
                      case '-':
                                lve = 19;
                                break;
              
                      case '>':
                                lwa = lvz;
                                lve = 8;
                                break;
              
                      default:
                                lve = 23;
                                break;
                                                                                                                          
            }

            break;
            
            
            case 23:
            while (lve==23)
            {
                dtdChar = ch;
                
                // Declaration state 23 skips characters until '>', which is reported through Wt
                // with lwd at the '>'. '[' and both quote kinds hand off to states that skip to
                // the matching closer, so a '>' inside them does not end the declaration.
                switch (dtdChar)
                {
                    case '>':
                              D = lvz;
                              lwd = lvz - 1;
                              await Wt();
                              lve = 8;
                              break; 
                              
                    case '[':
                              lve = 28;
                              break; 
                    
                    case '"':
                              lve = 27;
                              break; 
                              
                    case '\'':
                              lve = 26;
                              break; 
                              
                    default:
                              if (lvz==end) return;

                              ch = Q[lvz++];
                              break;
                              
                }
            }
            break;
            
            
            case 28:
            while (lve==28)  // bracket
            {
                // The first ']' returns to state 23, which then reads on from the next character.
                if (ch==']')
                {
                    lve=23;
                }
                else
                {
                    if (lvz==end) return;

                    ch = Q[lvz++];
                }
            }
            break;
            
            
            case 26:
            while (lve==26)  // single quote
            {
                if (ch=='\'')
                {
                    lve=23;
                }
                else
                {
                    if (lvz==end) return;

                    ch = Q[lvz++];
                }
            }
            break;
            
            
            case 27: 
            while (lve==27)  // double quote
            {

                if (ch=='"')
                {
                    lve=23;
                }
                else
                {
                    if (lvz==end) return;

                    ch = Q[lvz++];
                }
            }
            break;
            
            
            case 2:
            // State 2 sees the character right after '<', and T records the position of the '<'.
            T = lvz-2;
            // If the character lacks A flag 2 and is not '/', '?' or '!', the '<' is plain text.
            // lwa goes back to it and lvz steps back so state 0 rereads ch. dxQ 204 is thrown when
            // Wa() returns false and lvi is set.
            if((A[ch]&2)==0 && ch!='/' && ch!='?' && ch!='!')
            {
                lwa = lvz-2;
                lve = 0;
                lvz -= 1;
                if (!Wa() && lvi && Q[lvz-1]=='<')
                    throw( new dxQ(204,"Unescaped character < in the XML"));
                break;
            }
            lve = 1;
            // goto case 1 reuses ch, so state 1 examines the name's first character without
            // another read.
            goto case 1; case 1: 
            while(true)
            {
                // Characters with A flag 4 are skipped. The first other character ends the element
                // name or, right after '<', is checked as '!', '?' or '/'.
                if ((A[ch]&4)!=0)
                {
                  if (lvz==end) return;

                  ch = Q[lvz++];
                  continue;
                }
                D=lvz;
                markupChar = ch;
                
                switch (markupChar)
                {
                    case '!':
                              lwc = lvz;
                              await XC(0);
                              lve = 22;
                              break;

                    case '?':
                              lwc = lvz;
                              await XC(0);
                              lve = 21;
                              break;

                    case '/':
                              // '/' counts as an end tag only directly after '<'; elsewhere it
                              // ends the name like any other character.
                              if (Q[lvz-2]=='<') 
                              {
                                lve = 13;
                                lwc = lvz;
                                break;
                              }
                              goto default; 

                    default:
                              // With G set, the construct goes back to text: lwa and lvz step back
                              // one so state 0 rereads ch.
                              if (G)
                              {
                                 lwa -= 1;
                                 lve = 0;
                                 lvz -= 1;
                                 break;
                              }
                              // lwd marks where the name ends. WD is called without awaiting,
                              // before choosing between an immediate close and the attribute
                              // states.
                              lwd = lvz-1;
                              WD();
                              
                              if (ch=='>')
                              {
                                lwa = lvz;
                                // A '/' just before '>' selects WE, otherwise Xk(false). The same
                                // test closes the tag in states 3, 4, 5, 6 and 7.
                                if (Q[lvz-2]=='/')
                                {
                                  await WE();
                                }
                                else
                                {
                                  await Xk(false);
                                }
                                lve = 8;
                              }
                              else
                              {
                                lve = 3;  
                              }
                              break;
                }
                
                // This break leaves the while(true), which loops only while skipping name
                // characters.
                break;
            }
            
            
            break;
            
            
            case 3:
            // State 3 sits between attributes. Characters with A flag 1 and '/' are skipped, while
            // lwa follows the scan position.
            while((A[ch]&1)!=0||ch=='/')
            {
                lwa = lvz;
                
                if (lvz==end) return;
                
                
                ch = Q[lvz++];
            }
            
            if(ch=='>')
            {
              D=lvz;
              lwa = lvz;
              if(Q[lvz-2]=='/')
              {
                await WE();
              }
              else
              {
                await Xk(false);
              }
              lve=8;
              break;
            }
            // An attribute name must start with a character having A flag 2 unless Wa() returns
            // true; lwc marks that first character.
            if (!Wa() && (A[ch]&2)==0) 
              throw(new dxQ(204, "Invalid character " + ch.ToString() + " used as the Attribute Name"));
            lwc = lvz-1;              
            lve = 4;
            break;  
            
            
            case 4: 
            while(true)
            {
               // The non-short-circuit '|' evaluates all four tests, so each flag holds its own
               // result for the branches below. Example: for '=', isEquals is true and the other
               // three are false, so WU runs and the scan goes to state 6 without Wj.
               if((isSpace=(A[ch]&1)!=0) | (isClose=ch=='>') | (isEquals=(ch=='=')) | (isSlash=(ch=='/')))
               {
                    lwd = lvz-1;
                    
                    WU();
                    
                    if (isSpace==true)
                    {
                      lve=5;
                      lwc = lvz;
                      break;
                    }
                    else if (isEquals==true)
                    {
                      lve = 6;
                      break;
                    }
                    
                    // For '>' or '/', the attribute has no value: Wj is awaited with lwd at the
                    // current character, and then the tag is closed or state 3 resumes.
                    lwd = lvz-1;
                    await Wj();
                    
                    if (isClose==true)
                    {
                        lwa = lvz;
                        if (Q[lvz-2]=='/')
                        {
                           await WE();
                        }
                        else
                        {
                           await Xk(false);
                        }
                        lve = 8;
                    }
                    else
                    {
                        lve = 3;
                    }
                    break;
               }

               // Inside a name, every character must have A flag 4 unless Wa() returns true.
               if (!Wa() && (A[ch]&4)==0) 
                 throw( new dxQ(204,"Invalid character " + ch.ToString() + " used as the Attribute Name"));
                 
               if (lvz==end) return;

               ch = Q[lvz++];
            }
            
            break;
            
            
            case 5:
            while((A[ch]&1)!=0)
            {
                if (lvz==end) return;

                ch = Q[lvz++];
            }

            // lwc marks the first character after the whitespace. A character other than '=' or
            // '>' means the previous attribute had no value, so Wj runs and that character starts
            // a new name in state 4.
            lwc = lvz-1;
            afterNameChar = ch;

            switch (afterNameChar)
            {
                case '=':
                          lve = 6;
                          break;

                case '>':
                          D = lvz;
                          lwd = lvz - 1;
                          await Wj();
                          if(Q[lvz-2]=='/')
                          {
                            await WE();
                          }
                          else
                          {
                            await Xk(false);
                          }
                          lve = 8;
                          break;

                default:
                          lwd = lvz - 1;
                          await Wj();
                          lwc = lvz - 1;
                          lve = 4;
                          break;
            }
            break;
            
            
            case 6: 
            while((A[ch]&1)!=0)
            {
                if (lvz==end) return;

                ch = Q[lvz++];
            }

            valueStart = ch; 
                
            // The first character after '=' picks the value form. A quote starts a quoted state
            // with lwc after it, and '&' starts an unquoted value with an entity. '>' ends the
            // tag, throwing dxQ 204 when lvg is set. Anything else starts an unquoted value at
            // itself.
            switch (valueStart)
            {
                case '"':
                          lve = 12; 
                          lwc = lvz; 
                          break;

                case '&':
                          lve = 15;
                          W = lvz;
                          // Unlike states 7, 11 and 12, this branch sets N and calls lwf.Y(0)
                          // without first checking N.
                          N = true;
                          lwf.Y(0);
                          break;

                case '\'':
                          lve = 11;
                          lwc = lvz;
                          break;

              
                case '>': 
                          if (lvg) throw(new dxQ(204, "Invalid XML markup."));
                          D = lvz;
                          lwd = lvz - 1;
                          await Wj();
                          if(Q[lvz-2]=='/')
                          {
                            await WE();
                          }
                          else
                          {
                            await Xk(false);
                          }
                          lve = 8; 
                          break;
              
                default: 
                          lwc = lvz-1;
                          lve = 7;
                          break;
              
              }
              break;
              
              
              case 7:
              while (true)
              {
                // State 7 reads an unquoted value until a character with A flag 1 or '>'.
                isTagEnd = ch=='>';
                if(ch=='&')
                {
                    // lwf.Y(0) runs only while N is false, so later entities in the same value
                    // keep adding to lwf.
                    if(!(N)) {
                      N = true;
                      lwf.Y(0);
                    }
                    lwd = lvz - 1;
                    lve = 15;
                    W = lvz;
                    break;
                }
                if(((A[ch]&1)!=0) | isTagEnd)
                {
                    lwd = lvz - 1;
                    
                    // For "/>", the slash is kept out of the value by moving lwd back to lvz-2.
                    // The '&' in the test is the non-short-circuit boolean AND.
                    selfClosing = Q[lvz-2]=='/';
                    if (isTagEnd&selfClosing)
                        lwd = lvz-2;
                    
                    D=lvz;

                    await Wj();
                    if (isTagEnd==true)
                    {
                      lwa = lvz;
                      if (selfClosing==true)
                      {
                        await WE();

                      }
                      else
                      {
                        await Xk(false);
                      }
                      lve=8;
                    }
                    else
                    {
                      lve = 3;
                    }
                    break;
                }
                
                if (lvz==end) return;

                ch = Q[lvz++];
              }
              
              
              break;
              
              
              case 11:
              leaveLoop = false;
              while (!leaveLoop)
              {
                quoteChar = ch;
                
                switch (quoteChar)
                {
                        
            case '&':
                      // With lwi set, '&' is treated as ordinary value text.
                      if(!(lwi))
                      {
                          if(!(N)) {
                            N = true;
                            lwf.Y(0);
                          }
                          lwd  = lvz - 1;
                          W = lvz;
                          lve = 16;
                          leaveLoop = true;
                      }
                      break;
                      
            // The closing quote ends the value with lwd at the quote, and the scan returns to
            // state 3, between attributes.
            case '\'':
                      lwd = lvz - 1;
                      await Wj();
                      lve = 3;
                      leaveLoop = true;
                      break;
                      
                        
                        default: break;
                    }
                

                if (!leaveLoop)
                {
                    if (lvz==end) return;

                    ch = Q[lvz++];
                }
              }
              


              break;
              
              
              case 12:
              leaveLoop = false;
              while (!leaveLoop)
              {
                quoteChar = ch;
                
                switch (quoteChar)
                {
                        
            case '&':
                      if(!(lwi))
                      {
                          if(!(N)) {
                            N = true;
                            lwf.Y(0);
                          }
                          lwd  = lvz - 1;
                          W = lvz;
                          lve = 17;
                          leaveLoop = true;
                      }
                      break;
                      
            case '"':
                      lwd = lvz - 1;
                      await Wj();
                      lve = 3;
                      leaveLoop = true;
                      break;
                      
                        
                        default: break;
                    }
                

                if (!leaveLoop)
                {
                    if (lvz==end) return;

                    ch = Q[lvz++];
                }
              }
              
              break;
              
              
              case 13: 
              // State 13 follows "</". A next character without A flag 2 sends the scan back to
              // text state 0, with lwa and lvz stepped back one so ch is reread.
              if (Q[lvz-2]=='/'&&(A[ch]&2)==0)
              {
                lwa = lwa-1;
                lve =0;
                lvz -= 1;
                break;
              }
              
              
              while((A[ch]&4)!=0)
              {
                if (lvz==end) return;

                ch = Q[lvz++];
              }
              
              
              // lwd marks the end of the end-tag name before state 29 looks for the first
              // character without A flag 1.
              lve=29;
              lwd = lvz-1;
              
              
              // State 29 skips characters with A flag 1. The first other character triggers
              // Xe(false), and unless it is '>', state 18 waits for one.
              goto case 29; case 29: 
              if ((A[ch]&1)==0)
              {
                D = lvz;
                await Xe(false);
                lve = (ch=='>'? 8:18);
              }

              
              break;
              
              
              case 18: 
              // State 18 throws dxQ 204 when lvg is set. Otherwise it discards characters up to
              // '>' and then resumes in text state 0.
              if (lvg) throw(new dxQ(204, "Invalid XML markup."));
              if (ch == '>')
                lve = 0;
              break;

        }
      
    }
    // Reached only once lwo is true; returns at end skip it.
    await pZ();
}
		#pragma warning restore 0219

    }
}

 // End of file
