/*
 * Declares a delegate that carries a sender and the active risk mode.
 */
using BrameVan.Portable.GridAPI;
using System;

namespace PrineLia.UI
{
    public delegate void RiskModeUpdateEventHandler(Object sender, RiskModes ActiveRiskMode);
}
