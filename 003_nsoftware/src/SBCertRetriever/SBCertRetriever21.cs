/*
 * Declares an abstract factory whose subclasses say whether they handle a given general-name type
 * and URI, and create a certificate retriever for a validator.
 */
using System;
using SBUtils;
using SBConstants;
using SBTypes;

namespace SBCertRetriever
{
    using System.Runtime.CompilerServices;


public class Unit : __Global
{
}

public abstract class TElCustomCertificateRetrieverFactory
{
   public abstract bool SupportsLocation(SBX509Ext.TSBGeneralName NameType, string URI);

   public abstract TElCustomCertificateRetriever GetClientInstance(Object Validator);

   protected internal TElCustomCertificateRetrieverFactory()
   {
   }
}
}
