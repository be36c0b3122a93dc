using System.Runtime.CompilerServices;

// The tests call the message parsers and builders, which are internal.
[assembly: InternalsVisibleTo("Tests")]
