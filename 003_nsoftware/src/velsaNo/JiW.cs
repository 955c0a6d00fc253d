/*
 * Verifies and removes XML signatures on top of the Jil base class. Verify and VerifyDetached both
 * run VerifySignatures and differ only in the detached flag passed to f for each entry of fss.
 * Unsign removes one or all signatures between the base calls M and L. Base-class callbacks go to
 * emr when it is set and to ownerComponent only when emr is null. The emf counter ties these paths
 * together: VerifySignatures loads only when it is zero, and Unsign reloads when it is above one.
 */
using System;
using velsaNo;
using SBXMLSig;

namespace velsaNo
{
[aU("XMLVerifier", 1796, "")]
public class Jiw : Jil
{
    /// <summary>
    /// Fallback event target, set by AssignOwner only when the owner is a JiN.
    /// </summary>
    protected JiN ownerComponent;

    private void InitializeState()
    {
    }

    protected virtual void AssignOwner(object owner)
    {
        if (owner is JiN)
        {
            ownerComponent = (JiN)owner;
        }
    }

    /// <summary>
    /// Runs the loading block only when emf is zero on entry, raises emf for the whole run and
    /// lowers it in the finally block; a call made while emf is already above zero skips loading.
    /// </summary>
    protected void VerifySignatures(bool detached)
    {
        // Cleared first so a failed load leaves it false; afterwards it is true only when fss has
        // at least one entry.
        eps = false;
        if (emf == 0)
        {
            X();
            try
            {
                P();
                a();
            }
            catch (aY)
            {
                throw;
            }
            catch (Exception ex)
            {
                zq.Ep(ex, "Failed to load the file");
            }
        }
        emf++;
        try
        {
            eps = fss.Count > 0;
            int count = fss.Count;
            // Each entry is checked in index order with the same detached flag.
            for (int index = 0; index < count; index++)
            {
                f(index, detached);
            }
            // When eqa has entries, only the last one is stored in eqe before kO and EV run.
            if (eqa.get_Count() > 0)
            {
                eqe = eqa.a(eqa.get_Count() - 1);
                kO();
                EV(eqe.lN(), 131072);
            }
        }
        finally
        {
            emf--;
            ((oU)this).f();
            if (!aT.a(fst) || zq.ka(fsu))
            {
                fsv = aT.P();
            }
        }
    }

    /// <summary>
    /// Every callback prefers emr, cast to JiY for the signature events, and falls back to
    /// ownerComponent only when emr is null.
    /// </summary>
    protected override void ku(bool[] results)
    {
        if (emr != null)
        {
            (emr as JiY).FireDocumentLoaded(results);
        }
        else if (ownerComponent != null)
        {
            ownerComponent.FireDocumentLoaded(results);
        }
    }

    protected override void g(int index, string refURI, string refType, string refID, bool isValid)
    {
        if (emr != null)
        {
            (emr as JiY).FireReferenceValidated(index, refURI, refType, refID, isValid);
        }
        else if (ownerComponent != null)
        {
            ownerComponent.FireReferenceValidated(index, refURI, refType, refID, isValid);
        }
    }

    protected override void J(int index, string canonAlgorithm, string sigAlgorithm, byte[] canonData,
                              byte[] sigValue, bool sigValid, bool[] refValid, bool[] objValid)
    {
        if (emr != null)
        {
            (emr as JiY).FireSignatureFound(index, canonAlgorithm, sigAlgorithm, canonData, sigValue, sigValid, refValid,
                                            objValid);
        }
        else if (ownerComponent != null)
        {
            ownerComponent.FireSignatureFound(index, canonAlgorithm, sigAlgorithm, canonData, sigValue, sigValid, refValid,
                                              objValid);
        }
    }

    protected override void x(int index, string canonAlgorithm, string sigAlgorithm, byte[] canonData,
                              byte[] sigValue, int sigValidity, bool[] refsValidity)
    {
        if (emr != null)
        {
            (emr as JiY).FireSignatureValidated(index, canonAlgorithm, sigAlgorithm, canonData, sigValue, sigValidity,
                                                refsValidity);
        }
        else if (ownerComponent != null)
        {
            ownerComponent.FireSignatureValidated(index, canonAlgorithm, sigAlgorithm, canonData, sigValue, sigValidity,
                                                  refsValidity);
        }
    }

    protected override void El(int index, string refURI)
    {
        if (emr != null)
        {
            (emr as JiY).FireResolveReference(index, refURI);
        }
        else if (ownerComponent != null)
        {
            ownerComponent.FireResolveReference(index, refURI);
        }
    }

    protected override void Ey(string eventName, string eventInfo)
    {
        if (emr != null)
        {
            emr.FireNotification(eventName, eventInfo);
        }
        else if (ownerComponent != null)
        {
            ownerComponent.FireNotification(eventName, eventInfo);
        }
    }

    protected override void Eg(int errorCode, string errorMsg)
    {
        if (emr != null)
        {
            emr.FireError(errorCode, errorMsg);
        }
        else if (ownerComponent != null)
        {
            ownerComponent.FireError(errorCode, errorMsg);
        }
    }

    /// <summary>
    /// Adds SignatureCompliance, read through Y, to the base class's named settings.
    /// </summary>
    protected override string EQ(string h)
    {
        if (aT.EW(h, "SignatureCompliance"))
        {
            return xT().xA(Y());
        }
        else
        {
            return base.EQ(h);
        }
    }

    protected override void xN()
    {
        base.xN();
        InitializeState();
    }

    public Jiw(object h, object m) : base(h, m)
    {
        AssignOwner(h);
        ems = "XMLVerifier";
        ept = true;
        InitializeState();
    }

    /// <summary>
    /// Open and Close map directly to the base class's M and L.
    /// </summary>
    [ae("Open")]
    public void G()
    {
        base.M();
    }

    [ae("Close")]
    public void q(bool saveChanges)
    {
        base.L(saveChanges);
    }

    /// <summary>
    /// aY exceptions pass through unchanged; any other exception is handed to zq.Ep with the verify
    /// message.
    /// </summary>
    [ae("Verify")]
    public void M()
    {
        try
        {
            VerifySignatures(false);
        }
        catch (aY)
        {
            throw;
        }
        catch (Exception ex)
        {
            zq.Ep(ex, "Failed to verify data");
        }
    }

    [ae("VerifyDetached")]
    public void q()
    {
        try
        {
            VerifySignatures(true);
        }
        catch (aY)
        {
            throw;
        }
        catch (Exception ex)
        {
            zq.Ep(ex, "Failed to verify data");
        }
    }

    /// <summary>
    /// Clears emy, opens through base.M and always closes through base.L. It passes true only when
    /// removal finished without an exception, so a failed removal closes with false.
    /// </summary>
    [ae("Unsign")]
    public void I(string signature)
    {
        TElXMLVerifier verifier;
        int index;
        bool succeeded;
        emy = aT.P();
        try
        {
            succeeded = false;
            base.M();
            try
            {
                // An index of -1 means every signature, removed from the last entry to the first.
                // A lower index, or one at or past fss.Count, is refused.
                index = eqa.q(oe.I(signature));
                if (index < 0)
                {
                    oe.n();
                }
                if (index < -1 || index >= fss.Count)
                {
                    aT.R("Failed to load signature data");
                }
                if (index >= 0)
                {
                    verifier = fss[index] as TElXMLVerifier;
                    verifier.RemoveSignature();
                }
                else
                {
                    for (int position = fss.Count - 1; position >= 0; position--)
                    {
                        verifier = fss[position] as TElXMLVerifier;
                        verifier.RemoveSignature();
                    }
                }
                // After removal, P runs again only when emf is above one.
                if (emf > 1)
                {
                    P();
                }
                succeeded = true;
            }
            finally
            {
                base.L(succeeded);
            }
        }
        catch (aY)
        {
            throw;
        }
        catch (Exception ex)
        {
            zq.Ep(ex, "Operation failed");
        }
    }

    public override aN.sd xT()
    {
        return Jiw.Hw.Instance;
    }

    /// <summary>
    /// Type descriptor returned by xT: xH reports Jiw and p builds a new Jiw; the static
    /// constructor creates the single Instance.
    /// </summary>
    public class Hw : Jil.Hc
    {
        internal static readonly Jiw.Hw Instance;

        public Hw()
        {
        }

        public override Type xH()
        {
            return typeof(Jiw);
        }

        static Hw()
        {
            Jiw.Hw.Instance = new Jiw.Hw();
        }

        public override object p(object owner, object context)
        {
            return new Jiw(owner, context);
        }
    }
}
}
