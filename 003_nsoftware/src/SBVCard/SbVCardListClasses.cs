/*
 * Models parsed directory information as a three-level tree: a list of properties, each with a
 * name, a value and an ordered list of name/value attributes. Lists own their elements.
 * TElDirInfoPropertiesList.Destroy and Clear call Free on every property, and each property's
 * Destroy frees its attributes, so an object must not be freed elsewhere while it is still listed.
 * Index-based getters return null instead of throwing when the index is out of range. FullName
 * rebuilds the name;attr=value header form from the stored parts.
 */
namespace SBVCard
{
using System;
using SBStrUtils;
using SBLists;
using SBConstants;
using SBUtils;
using SBBaseClasses;

/// <summary>
/// TElDirInfoAttribute represents an attribute of an item (directory information.)
///</summary>
/// 
    public class TElDirInfoAttribute : SBBaseClasses.TSBDisposableBase 
	{
		/// <summary>
		/// Both fields start as empty strings, but the setters accept any string, including null.
		/// </summary>
		protected internal string FName;
		protected internal string FValue;

        public TElDirInfoAttribute()
        {
            FName = string.Empty;
            FValue = string.Empty;
        }

        /// <summary>
        /// Releases both strings before the base cleanup runs.
        /// </summary>
        public override void Destroy()
        {
            SBUtils.__Global.ReleaseString(ref FName);
            SBUtils.__Global.ReleaseString(ref FValue);
            base.Destroy();
        }
		/// <summary>
        /// Contains the attribute name.
        ///</summary>
        /// 
		public string Name
		{
			get
			{
				return FName;
			}
			set
			{
                FName = value;
			}
		} 

		/// <summary>
        /// Contains the attribute value.
        ///</summary>
        /// 
		public string Value
		{
			get
			{
				return FValue;
			}
			set
			{
                FValue = value;
			}
		} 

	}


	/// <summary>
	/// TElDirInfoProperty represents a directory information item.
	///</summary>
	/// 
    public class TElDirInfoProperty : SBBaseClasses.TSBDisposableBase
	{
        protected internal string FName;
        /// <summary>
        /// Attributes are kept in insertion order and owned by this property. Each element must be
        /// a non-null TElDirInfoAttribute, since GetFullName, AttributeByName and Destroy
        /// dereference it.
        /// </summary>
        protected internal ArrayList FAttrs;
        protected internal string FValue;

        protected internal TElDirInfoAttribute GetAttribute(int Index)
        {
            TElDirInfoAttribute Result;
            // An out-of-range Index, negative included, yields null rather than an exception.
            if (Index >= 0 && Index < FAttrs.Count)
                Result = FAttrs[Index] as TElDirInfoAttribute;
            else
                Result = null;
            return Result;
        }

        protected internal int GetAttributeCount()
        {
            int Result = FAttrs.Count;
            return Result;
        }

        /// <summary>
        /// Joins FName with each attribute as ;Name=Value in list order, with no escaping. For
        /// example, FN with CHARSET=utf-8 gives FN;CHARSET=utf-8, and a property with no attributes
        /// gives FName alone.
        /// </summary>
        protected internal string GetFullName()
        {
            TElDirInfoAttribute Attr;
            int i;
            string Result = FName;
            // Loop idiom: stop is Count-1, and the body is skipped for an empty list. Otherwise
            // stop is raised to Count and the do-while visits indexes 0 to Count-1. The same
            // pattern recurs in the loops below.
            int stop = FAttrs.Count - 1;
            i = 0;
            if (i <= stop)
            {
                stop++;
                do
                {
                    Attr = FAttrs[i] as TElDirInfoAttribute;
                    // A null Name or Value concatenates as empty text, so a null value gives X;A=.
                    Result = Result + ";" + Attr.Name + "=" + Attr.Value;
                    i++;
                }
                while (i != stop);
            }
            return Result;
        }


        public TElDirInfoProperty()
        {
            FName = string.Empty;
            FValue = string.Empty;
            FAttrs = new ArrayList();
        }

        /// <summary>
        /// Frees every attribute first, then releases the strings, then frees the list through
        /// FreeAndNil, which leaves FAttrs null. The property must not be used afterwards.
        /// </summary>
        public override void Destroy()
        {
            int i;
            int stop = FAttrs.Count - 1;
            i = 0;
            if (i <= stop)
            {
                stop++;
                do
                {
                    (FAttrs[i] as TElDirInfoAttribute).Free();
                    i++;
                }
                while (i != stop);
            }
            SBUtils.__Global.ReleaseString(ref FName);
            SBUtils.__Global.ReleaseString(ref FValue);
            object tempObject = FAttrs;
            SBUtils.__Global.FreeAndNil(ref tempObject);
            FAttrs = (ArrayList)tempObject;
            base.Destroy();
        }

        /// <summary>
        /// Takes ownership: the attribute will be freed by this property's Destroy. Duplicate names
        /// are allowed, and AttributeByName then returns only the first of them.
        /// </summary>
        public void AddAttribute(TElDirInfoAttribute Attr)
        {
            FAttrs.Add(Attr);
        }

        /// <summary>
        /// Detaches the attribute without freeing it; an invalid Index is ignored.
        /// </summary>
        public void RemoveAttribute(int Index)
        {
            if (Index >= 0 && Index < FAttrs.Count)
                FAttrs.RemoveAt(Index);
        }

        /// <summary>
        /// Linear search that returns the first attribute whose Name matches through StringEquals,
        /// or null when none does.
        /// </summary>
        public TElDirInfoAttribute AttributeByName(string Name)
        {
            int i;
            TElDirInfoAttribute Result = null;
            int stop = FAttrs.Count - 1;
            i = 0;
            if (i <= stop)
            {
                stop++;
                do
                {
                    if (SBStrUtils.__Global.StringEquals((FAttrs[i] as TElDirInfoAttribute).Name, Name))
                    {
                        Result = FAttrs[i] as TElDirInfoAttribute;
                        return Result;
                    }
                    i++;
                }
                while (i != stop);
            }
            return Result;
        }

        /// <summary>
        /// Property name.
        ///</summary>
        /// 
        public string Name
		{
			get
			{
				return FName;
			}
			set
			{
                FName = value;
			}
		} 

        /// <summary>
        /// Property value.
        ///</summary>
        /// 
		public string Value
		{
			get
			{
				return FValue;
			}
			set
			{
                FValue = value;
			}
		} 

		/// <summary>
		/// Complete property name with all parameters, e.g. FN;ENCODING=QUOTED-PRINTABLE;CHARSET=iso-8859-1. 
		///</summary>
		/// 
		public string FullName
		{
		    get
		    {
                TElDirInfoProperty self = this;
		        return self.GetFullName();
		    }
		} 

        /// <summary>
        /// Contains attributes of the item.
        ///</summary>
        /// 
        /// <param name="Index">Attribute index.</param>
        /// <returns>TElDirInfoAttribute object.</returns>
        [System.Runtime.CompilerServices.IndexerName("Attributes")]
		public TElDirInfoAttribute this[int Index]
		{
			get
			{
                TElDirInfoProperty self = this;
		        return self.GetAttribute(Index);
			}
		} 

        /// <summary>
        /// The number of attributes of the item.
        ///</summary>
        /// 
		public int AttributeCount
		{
			get
			{
                TElDirInfoProperty self = this;
		        return self.GetAttributeCount();
			}
		} 
    }


    /// <summary>
    /// TElDirInfoPropertiesList represents a directory information properties list.
    ///</summary>
    /// 
    public class TElDirInfoPropertiesList : SBBaseClasses.TSBDisposableBase 
	{
        /// <summary>
        /// Holds TElDirInfoProperty items owned by this list.
        /// </summary>
        protected internal ArrayList FList;

        protected internal TElDirInfoProperty GetSubProperty(int Index)
        {
            TElDirInfoProperty Result;
            if (Index >= 0 && Index < FList.Count)
                Result = FList[Index] as TElDirInfoProperty;
            else
                Result = null;
            return Result;
        }

        protected internal int GetSubPropertyCount()
        {
            int Result = FList.Count;
            return Result;
        }

        protected internal bool GetIsSingle()
        {
            // True only for exactly one item; an empty list is not single.
            bool Result = FList.Count == 1;
            return Result;
        }

        /// <summary>
        /// Returns the sole item, or null when the list is empty or holds two or more.
        /// </summary>
        protected internal TElDirInfoProperty GetSingleProperty()
        {
            TElDirInfoProperty Result;
            if (FList.Count == 1)
                Result = FList[0] as TElDirInfoProperty;
            else
                Result = null;
            return Result;
        }

        public TElDirInfoPropertiesList()
        {
            FList = new ArrayList();
        }

        /// <summary>
        /// Frees each property, and through it that property's attributes, before freeing the list
        /// itself. FList is null afterwards.
        /// </summary>
        public override void Destroy()
        {
            int i;
            int stop = FList.Count - 1;
            i = 0;
            if (i <= stop)
            {
                stop++;
                do
                {
                    (FList[i] as TElDirInfoProperty).Free();
                    i++;
                }
                while (i != stop);
            }
            object tempObject = FList;
            SBUtils.__Global.FreeAndNil(ref tempObject);
            FList = (ArrayList)tempObject;
            base.Destroy();
        }

        /// <summary>
        /// Unlike Remove, Clear frees every property before emptying the list, so references to
        /// them held elsewhere point to freed objects.
        /// </summary>
        public void Clear()
        {
            int i;
            int stop = FList.Count - 1;
            i = 0;
            if (i <= stop)
            {
                stop++;
                do
                {
                    (FList[i] as TElDirInfoProperty).Free();
                    i++;
                }
                while (i != stop);
            }
            FList.Clear();
        }

        public void Add(TElDirInfoProperty Prop)
        {
            FList.Add(Prop);
        }

        /// <summary>
        /// ArrayList.Insert accepts an Index from 0 to Count, where Count appends. Outside that
        /// range it throws ArgumentOutOfRangeException, unlike Remove, which ignores bad indexes.
        /// </summary>
        public void Insert(int Index, TElDirInfoProperty Prop)
        {
            FList.Insert(Index, Prop);
        }

        /// <summary>
        /// Only detaches the property; it is not freed.
        /// </summary>
        public void Remove(int Index)
        {
            if (Index >= 0 && Index < FList.Count)
                FList.RemoveAt(Index);
        }

        /// <summary>
        /// Contains properties of this list.
        ///</summary>
        /// 
        /// <param name="Index">Property index.</param>
        /// <returns>TElDirInfoProperty object.</returns>
        [System.Runtime.CompilerServices.IndexerName("SubProperties")]
		public TElDirInfoProperty this[int Index]
		{
			get
			{
                TElDirInfoPropertiesList self = this;
		        return self.GetSubProperty(Index);
			}
		} 

        /// <summary>
        /// The number of properties in the list.
        ///</summary>
        /// 
        public int SubPropertyCount
		{
			get
			{
                TElDirInfoPropertiesList self = this;
		        return self.GetSubPropertyCount();
			}
		} 

        /// <summary>
        /// True if the list contains only one element, false otherwise.
        ///</summary>
        /// 
		public bool IsSingle
		{
		    get
		    {
                TElDirInfoPropertiesList self = this;
		        return self.GetIsSingle();
		    }
		} 

		/// <summary>
        /// Single item of the list.
        ///</summary>
        /// 
		public TElDirInfoProperty SingleProperty
		{
		    get
		    {
                TElDirInfoPropertiesList self = this;
		        return self.GetSingleProperty();
		    }
		} 
    }
}
