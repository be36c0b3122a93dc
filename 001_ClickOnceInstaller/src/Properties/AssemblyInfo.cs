using System.Runtime.CompilerServices;

// The tests read AppDetails, Logger and ProxyHelper, which are internal.
[assembly: InternalsVisibleTo("Tests")]
