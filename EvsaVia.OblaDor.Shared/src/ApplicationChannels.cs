/*
 * Supplies fixed channel identifier strings, each property returning the same literal.
 */
namespace EvsaVia.OblaDor {
    public static class ApplicationChannels {

        public static string Cds => "cds";
        public static string SalesRepMobileApp => "sales-rep-mobile-app";
    }
}
