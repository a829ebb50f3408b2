/*
 * Callback signature taking a sender and a base EventArgs, so handlers must cast to reach specific
 * event data.
 */
using System;

namespace MivoTix.Algorithms
{
    public delegate void PatternMatchEventHandler(object sender , System.EventArgs args);
}
