/*
 * Assigns 0, 1 and 2 to three static members through GB's static constructor.
 */
namespace quaviRen {
    
    
    internal sealed class GB : En {
        
        static GB() {
            GB.H = 0;
            GB.U = 1;
            GB.w = 2;
        }
    }
}
