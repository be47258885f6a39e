/*
 * Declares a delegate that converts a garlanix.core.version into a System.Version.
 */
namespace i {
    using System;

    internal delegate Version VersionHandler(garlanix.core.version value);
}
