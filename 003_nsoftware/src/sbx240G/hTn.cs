/*
 * Keeps the owner and context references passed to its constructor, storing nulls as given.
 */
using nsoftware.SecureBlackbox;

using sbx240K;

namespace sbx240G
{
 internal sealed class hTn 
{ 
 protected hTp owner; 
 protected hKY context; 
 public hTn(hTp ownerValue, hKY contextValue) 
{ 
 owner = ownerValue; 
 context = contextValue; 
} 
}
}
