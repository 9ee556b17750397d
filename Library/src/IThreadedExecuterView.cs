/*
 * Receives the executer's wait-state toggles and any exceptions it catches.
 */
using System;

namespace Library
{
    public interface IThreadedExecuterView
    {
        void SetWait(bool isEnabled);
        void HandleException(Exception ex);
    }
}
