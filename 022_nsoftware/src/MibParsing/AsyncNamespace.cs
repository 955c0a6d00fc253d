// The event-args files name this namespace in a using directive; nothing in it is used.
namespace nsoftware.async { }
