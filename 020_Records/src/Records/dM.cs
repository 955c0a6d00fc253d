/*
 * Holds an equipment record whose fields are compared by value, plus an event payload carrying a
 * position and a selection flag.
 */
using System;

namespace Records
{
    internal sealed class Equipment
    {

        public int Id;
        public string Category;
        public string Location;
        public bool IsActive;
        public string Name;
        public string Model;
        public string SerialNumber;

        public Equipment(
            int id, string category, string location, bool isActive, string name, string model, string serialNumber)
        {
            Id = id;
            Category = category;
            Location = location;
            IsActive = isActive;
            Name = name;
            Model = model;
            SerialNumber = serialNumber;
        }

        /// <summary>
        /// Category and IsActive are left out; Id 7, Name "Pump", Model "X1", SerialNumber "42",
        /// Location "Lab" gives "7: Pump(X1, s/n: 42, Lab)".
        /// </summary>
        public override string ToString()
        {
            return Id + ": " + Name + "(" + Model + ", s/n: " + SerialNumber + ", " + Location + ")";
        }

        public override bool Equals(object obj)
        {
            Equipment other = obj as Equipment;
            if (other == null) return false;

            // String == compares contents, so separately built records with equal fields match.
            return Id == other.Id && Category == other.Category && Location == other.Location && IsActive == other.IsActive && Name == other.Name && Model == other.Model && SerialNumber == other.SerialNumber;
        }

        public override int GetHashCode()
        {
            // Uses the same seven fields as Equals; changing a public field while the record is a
            // hash key makes it unfindable.
            return Id.GetHashCode() ^ Category.GetHashCode() ^ Location.GetHashCode() ^ IsActive.GetHashCode() ^ Name.GetHashCode() ^ Model.GetHashCode() ^ SerialNumber.GetHashCode();
        }

    }
    internal sealed class ItemEventArgs : EventArgs
    {
        public int Position;
        public bool IsSelected;
    }
}
