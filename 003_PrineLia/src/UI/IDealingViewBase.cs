/*
 * Declares the base contract for dealing views. Views raise events that carry configuration
 * updates, single and batch order submissions, and currency-pair links out to their host. The host
 * in turn calls in for post-login setup with an owner control, theming, settings, order-status
 * display, default layout, price clearing and resource release. It also sends disabled currency
 * pairs, preferred-provider and number-format changes, and an advanced-trading switch.
 */
using System;
using System.Collections.Generic;

using BrameVan.Portable.GlobalData;
using BrameVan.Common.OrderManagement;
using System.Windows.Controls;
using BrameVan;

namespace PrineLia.UI
{
    public interface IDealingViewBase
    {
        event DealingViewConfigUpdateEventHandler DealingViewConfigUpdated;
        event EventHandler<OrderSubmitRequestEventArgs> OrderSubmissionRequested;
        event EventHandler<CcyPairLinkEventArgs> CcyPairLinkUpdated;
        event EventHandler<OrderBatchSubmitRequestEventArgs> OrderBatchSubmissionRequested;

        void InitializePostLogin(Control OwnerWindow);
        void ApplyTheme();
        void ApplySettings();
        void DisplayOrderSubmissionStatus(OrderUpdatedEventArgs OrderUpdatedEventArgsObj);
        void CreateDefaultLayout();
        void ClearPrices();
        void ReleaseResources();

        FXIViews FXIView { get; }

        void UpdateTradingState( List<string> DisabledCcyPairs );
        void HandlePreferredProviderChange();
        void HandleNumberFormattingChange();
        void EnablAdvancedTrading( bool Enable );
    }
}
