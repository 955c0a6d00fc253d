/*
 * Keeps an ordered list of TLS session ticket records and owns every record in it. AddTicket
 * builds a record from the caller's values, and RemoveTicket, Clear and Destroy free the records
 * as they leave the list. Assign empties this manager and then fills it with per-record copies
 * from another manager. Destroy runs Clear before it frees the list itself, so that each record is
 * released while the list still exists.
 */
using System;
using SBConstants;
using SBUtils;
using SBRandom;
using SBBaseClasses;
using SBDateUtils;
using SBRSA;
using SBECCommon;
using SBGOSTCommon;
using SBASN1;
using SBSocket;
using SBDumper;
using SBASN1Tree;
using SBSymmetricCrypto;
using SBSSHCommon;
using SBPEM;
using SBPGPKeys;
namespace SBSSLCommon
{
/* Session ticket manager */

    public class TElSSLSessionTicketManager : SBBaseClasses.TSBDisposableBase    
    {
    
        //--------------------------------------------------------------------------
        //
        //  Private fields
        //
        //--------------------------------------------------------------------------
    
        protected internal SBLists.ArrayList FTickets;
    
        //--------------------------------------------------------------------------
        //
        //  Property/indexer Getters/Setters
        //
        //--------------------------------------------------------------------------
    
        protected internal TElSSLSessionTicketInfo GetTicket(int Index)
        {
            // Because of the `as` cast, an element that is not a TElSSLSessionTicketInfo comes
            // back as null instead of throwing.
            TElSSLSessionTicketInfo result = FTickets[Index] as TElSSLSessionTicketInfo;
            return result;
        }
    
        protected internal int GetCount()
        {
            int result = FTickets.Count;
            return result;
        }
    
        //--------------------------------------------------------------------------
        //
        //  Constructors/Destructor
        //
        //--------------------------------------------------------------------------
    
        public TElSSLSessionTicketManager() 
        {
            // Every other member reads FTickets without checking it, so the list must exist from
            // construction until Destroy.
            FTickets = new SBLists.ArrayList();        
        }
    
        public override void Destroy() 
        {
            // Records are freed first, because FreeAndNil below only releases the list object and
            // not its entries.
            this.Clear();
            // FreeAndNil takes a ref object, so the field goes through a temporary and is cast
            // back, leaving FTickets null.
            object tempObject = FTickets;
            SBUtils.__Global.FreeAndNil(ref tempObject);
            FTickets = (SBLists.ArrayList)(tempObject);
            base.Destroy();
        }
    
        //--------------------------------------------------------------------------
        //
        //  Public methods
        //
        //--------------------------------------------------------------------------
    
        /// <summary>
        ///  Assigns another session ticket manager to this object.
        /// </summary>
        public void Assign(TElSSLSessionTicketManager Source) 
        {
            // Clearing first makes Assign replace the contents rather than merge. If Source is
            // this same manager, Clear leaves Source.Count at 0 and nothing is copied.
            this.Clear();
            for (int i = 0;(i <= (Source.Count - 1));i++) {
                TElSSLSessionTicketInfo ticket;
                // A fresh record is filled through its own Assign, so the two managers hold
                // separate record objects.
                ticket = new TElSSLSessionTicketInfo();
                try
                {
                    ticket.Assign(Source.GetTicket(i));
                    FTickets.Add(ticket);
                }
                catch (Exception E)
                {
                    // A failed copy is logged only when a dumper exists and its level is not
                    // ddlNone. The partly built record is freed, the exception is not rethrown,
                    // and the loop moves on, so the result can hold fewer tickets than Source.
                    if (((SBDumper.__Global.Dumper()) != null) && ((SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)))
                    {
                        SBDumper.__Global.Dumper().WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSLCommon", "SBSSLCommon", "TElSSLSessionTicketManager", "Assign", E);
                    }
                    object tempTicket = ticket;
                    SBUtils.__Global.FreeAndNil(ref tempTicket);
                    ticket = (TElSSLSessionTicketInfo)(tempTicket);
                }
    
            }
        }
    
        /// <summary>
        ///  Adds a new session ticket to the collection.
        /// </summary>
        public int AddTicket(uint TicketLifetime, uint TicketAgeAdd, byte[] Nonce, byte[] Ticket, byte[] Key, int HashAlgorithm, short CipherSuite, string ServerName) 
        {
            // This shorter overload passes null session info and FreeOnRelease false.
            int result = this.AddTicket(TicketLifetime, TicketAgeAdd, Nonce, Ticket, Key, HashAlgorithm, CipherSuite, ServerName, null, false);
            return result;
        }
    
        public int AddTicket(uint TicketLifetime, uint TicketAgeAdd, byte[] Nonce, byte[] Ticket, byte[] Key, int HashAlgorithm, short CipherSuite, string ServerName, object SessInfo, bool FreeOnRelease) 
        {
            TElSSLSessionTicketInfo info = new TElSSLSessionTicketInfo();
            info.FTicketLifetime = TicketLifetime;
            info.FTicketAgeAdd = TicketAgeAdd;
            // Nonce, ticket and key are each stored through CloneArray instead of being assigned
            // directly.
            info.FTicketNonce = SBBufferUtils.__Global.CloneArray(Nonce);
            info.FTicket = SBBufferUtils.__Global.CloneArray(Ticket);
            info.FKey = SBBufferUtils.__Global.CloneArray(Key);
            info.FHashAlgorithm = HashAlgorithm;
            info.FCipherSuite = CipherSuite;
            info.FServerName = ServerName;
            // The creation stamp is the tick count at the moment of adding, not a value supplied
            // by the caller.
            info.FCreated = SBDateUtils.__Global.GetTickCount();
            // The session info object is stored as passed, with the caller's FreeOnRelease flag
            // kept next to it.
            info.FSessInfo = SessInfo;
            info.FFreeOnRelease = FreeOnRelease;
            // The int returned by the list's Add is passed straight back to the caller.
            int result = FTickets.Add(info);
            return result;
        }
    
        /// <summary>
        ///  Removes a session ticket from the collection.
        /// </summary>
        public void RemoveTicket(int Index) 
        {
            // Removal sits in finally, so the entry leaves the list even if freeing its record
            // throws.
            try
            {
                TElSSLSessionTicketInfo info = FTickets[Index] as TElSSLSessionTicketInfo;
                object tempInfo = info;
                SBUtils.__Global.FreeAndNil(ref tempInfo);
                info = (TElSSLSessionTicketInfo)(tempInfo);
            }
            finally {
                FTickets.RemoveAt(Index);
            }
    
        }
    
        /// <summary>
        ///  Clears off the collection.
        /// </summary>
        public void Clear() 
        {
            try
            {
                // Each record is freed in index order. If one free throws, finally still empties
                // the list, and the records after it are dropped without being freed.
                for (int i = 0;(i <= (FTickets.Count - 1));i++) {
                    TElSSLSessionTicketInfo info = FTickets[i] as TElSSLSessionTicketInfo;
                    object tempInfo = info;
                    SBUtils.__Global.FreeAndNil(ref tempInfo);
                    info = (TElSSLSessionTicketInfo)(tempInfo);
                }
    
            }
            finally {
                FTickets.Clear();
            }
    
        }
    
        //--------------------------------------------------------------------------
        //
        //  Properties/Indexer declarations
        //
        //--------------------------------------------------------------------------
        
        
        // Indexed Default Property
        [System.Runtime.CompilerServices.IndexerName("Tickets")]         
        public TElSSLSessionTicketInfo this[int  Index] { get { 
                // This is the default indexer, exposed under the name Tickets, and it has the same
                // cast-to-null behaviour as GetTicket.
                return GetTicket(Index); 
        } }
        
        /// <summary>
        /// Count gives the current number of stored tickets, which Assign uses as its loop bound.
        /// </summary>
        public int Count { get { 
                return GetCount(); 
        } }

    }
}
