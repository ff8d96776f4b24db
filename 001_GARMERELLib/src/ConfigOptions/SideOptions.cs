/*
 * Names the sides code can target: client, server, both, or web.
 */
namespace GARMEREL.Lib.ConfigOptions {
    public enum SideOptions {
        Client = 0,
        Server = 1,
        Both = 2,
        Web = 3
    }
}
