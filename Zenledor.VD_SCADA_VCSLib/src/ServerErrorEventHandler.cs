/*
 * Declares the delegate and event arguments for reporting a server error. The arguments keep the
 * exception given to the constructor and expose it through the read-only Error property.
 */
using System;

using Zenledor.DomainObjects;

namespace Zenledor.VD_SCADA_VCSLib {
  public delegate void ServerErrorEventHandler(object sender, ServerErrorEventArgs e);

  public sealed class ServerErrorEventArgs: EventArgs {
    readonly Exception m_Error;
    public ServerErrorEventArgs(Exception error) {
      this.m_Error = error;
    }

    public Exception Error {
      get {
        return this.m_Error;
      }
    }
  }
}
