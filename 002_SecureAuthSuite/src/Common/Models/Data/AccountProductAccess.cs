using System;
using System.Windows.Input;

namespace Secure.Auth.Suite.Common.Models.Data
{
    /// <summary>
    /// Absent from the first commit, written from the markup that uses it (AccountHome.xaml, the binding context of a
    /// product card): the product shown, its access mode (an enum, shown as its description), its status (an enum whose
    /// members include None and Declined) and the command that requests access. Nothing in the code sets them.
    /// </summary>
    public class AccountProductAccess
    {
        public ProductAccessInfo ProductInfo { get; set; }

        public Enum AccessMode { get; set; }

        public Enum Status { get; set; }

        public ICommand RequestAccountCommand { get; set; }
    }

    /// <summary>What a product card shows of the product.</summary>
    public class ProductAccessInfo
    {
        public string ImgSource { get; set; }

        public string ProductName { get; set; }

        public string ProductEdition { get; set; }

        public string Description { get; set; }
    }
}
