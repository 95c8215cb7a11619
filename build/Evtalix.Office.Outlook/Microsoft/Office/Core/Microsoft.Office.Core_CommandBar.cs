/*
 * Local COM type declarations for Office command bars, their controls and ribbon controls, matched
 * to the real Office types by type equivalence: interfaces by their Guid, and enums and the
 * delegate by the type library GUID plus the full name in TypeIdentifier. No member has a managed
 * body; InternalCall with the Runtime code type makes the CLR forward each call to the underlying
 * COM object. Enum values and DispIds must stay identical to the Office type library, because
 * Office receives and dispatches them as plain numbers.
 */
using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Core
{
    /// <summary>
    /// Implicit values run 0 to 3 (msoButtonAutomatic 0 through msoButtonIconAndCaption 3). The
    /// rest are pinned to 7, 11, 14 and 15, so inserting among the first four shifts only those
    /// four.
    /// </summary>
    [TypeIdentifier("2df8d04c-5bfa-101b-bde5-00aa0044de52", "Microsoft.Office.Core.MsoButtonStyle")]
    public enum MsoButtonStyle
    {
        msoButtonAutomatic,
        msoButtonIcon,
        msoButtonCaption,
        msoButtonIconAndCaption,
        msoButtonIconAndWrapCaption = 7,
        msoButtonIconAndCaptionBelow = 11,
        msoButtonWrapCaption = 14,
        msoButtonIconAndWrapCaptionBelow = 15,
    }

    /// <summary>
    /// Values are implicit and sequential, from msoControlCustom 0 and msoControlButton 1 to
    /// msoControlAutoCompleteCombo 26. Adding, removing or reordering a member shifts every later
    /// value and breaks the match with Office.
    /// </summary>
    [TypeIdentifier("2df8d04c-5bfa-101b-bde5-00aa0044de52", "Microsoft.Office.Core.MsoControlType")]
    public enum MsoControlType
    {
        msoControlCustom,
        msoControlButton,
        msoControlEdit,
        msoControlDropdown,
        msoControlComboBox,
        msoControlButtonDropdown,
        msoControlSplitDropdown,
        msoControlOCXDropdown,
        msoControlGenericDropdown,
        msoControlGraphicDropdown,
        msoControlPopup,
        msoControlGraphicPopup,
        msoControlButtonPopup,
        msoControlSplitButtonPopup,
        msoControlSplitButtonMRUPopup,
        msoControlLabel,
        msoControlExpandingGrid,
        msoControlSplitExpandingGrid,
        msoControlGrid,
        msoControlGauge,
        msoControlGraphicCombo,
        msoControlPane,
        msoControlActiveX,
        msoControlSpinner,
        msoControlLabelEx,
        msoControlWorkPane,
        msoControlAutoCompleteCombo,
    }

    /// <summary>
    /// Sequential from msoBarLeft 0 to msoBarMenuBar 6, so the order carries the values.
    /// </summary>
    [TypeIdentifier("2df8d04c-5bfa-101b-bde5-00aa0044de52", "Microsoft.Office.Core.MsoBarPosition")]
    public enum MsoBarPosition
    {
        msoBarLeft,
        msoBarTop,
        msoBarRight,
        msoBarBottom,
        msoBarFloating,
        msoBarPopup,
        msoBarMenuBar,
    }

    /// <summary>
    /// Sequential from msoCTPDockPositionLeft 0 to msoCTPDockPositionFloating 4; reordering changes
    /// the numbers sent to Office.
    /// </summary>
    [TypeIdentifier("2df8d04c-5bfa-101b-bde5-00aa0044de52", "Microsoft.Office.Core.MsoCTPDockPosition")]
    public enum MsoCTPDockPosition
    {
        msoCTPDockPositionLeft,
        msoCTPDockPositionTop,
        msoCTPDockPositionRight,
        msoCTPDockPositionBottom,
        msoCTPDockPositionFloating,
    }

    /// <summary>
    /// Collection of controls on a bar or popup. IEnumerable lets foreach walk the controls, and
    /// DefaultMember marks Item as the member late-bound callers reach by default.
    /// </summary>
    [ComImport]
    [DefaultMember("Item")]
    [Guid("000C0306-0000-0000-C000-000000000046")]
    [TypeIdentifier]
    public interface CommandBarControls : _IMsoDispObj, IEnumerable
    {
        /// <summary>
        /// All five arguments are optional VARIANTs; C# lets callers omit them on a COM interface,
        /// and each omitted one is passed as Missing. The result comes back as a CommandBarControl
        /// interface.
        /// </summary>
        [DispId(1610809344)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        CommandBarControl Add([In][Optional][MarshalAs(UnmanagedType.Struct)] object Type, [In][Optional][MarshalAs(UnmanagedType.Struct)] object Id, [In][Optional][MarshalAs(UnmanagedType.Struct)] object Parameter, [In][Optional][MarshalAs(UnmanagedType.Struct)] object Before, [In][Optional][MarshalAs(UnmanagedType.Struct)] object Temporary);

        [DispId(1610809345)]
        int Count { [DispId(1610809345)][MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] get; }
    }

    /// <summary>
    /// Id and Tag come back as BSTR strings and Context as an IDispatch object, which callers must
    /// cast or late-bind to use.
    /// </summary>
    [ComImport]
    [Guid("000C0395-0000-0000-C000-000000000046")]
    [TypeIdentifier]
    public interface IRibbonControl
    {
        [DispId(1)]
        string Id { [DispId(1)][MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)][return: MarshalAs(UnmanagedType.BStr)] get; }

        [DispId(2)]
        object Context { [DispId(2)][MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)][return: MarshalAs(UnmanagedType.IDispatch)] get; }

        [DispId(3)]
        string Tag { [DispId(3)][MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)][return: MarshalAs(UnmanagedType.BStr)] get; }
    }

    /// <summary>
    /// Base control interface that CommandBarPopup extends. Delete's Temporary argument is an
    /// optional VARIANT and may be omitted.
    /// </summary>
    [ComImport]
    [Guid("000C0308-0000-0000-C000-000000000046")]
    [TypeIdentifier]
    public interface CommandBarControl : _IMsoOleAccDispObj
    {
        [DispId(1610874887)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void Delete([In][Optional][MarshalAs(UnmanagedType.Struct)] object Temporary);

        /// <summary>
        /// Both accessors share one DispId, as a COM property get and put do.
        /// </summary>
        [DispId(1610874921)]
        bool Visible
        {
            [DispId(1610874921)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;

            [DispId(1610874921)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [param: In]
            set;
        }
    }

    /// <summary>
    /// Popup control that repeats Visible with the same DispId as CommandBarControl, so either
    /// interface reaches the same COM property. Its Controls collection holds the popup's own
    /// children, for nested items.
    /// </summary>
    [ComImport]
    [Guid("000C030A-0000-0000-C000-000000000046")]
    [TypeIdentifier]
    public interface CommandBarPopup : CommandBarControl
    {
        [DispId(1610874880)]
        bool BeginGroup
        {
            [DispId(1610874880)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;

            [DispId(1610874880)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [param: In]
            set;
        }

        /// <summary>
        /// Caption and Tag are marshaled as BSTR in both directions.
        /// </summary>
        [DispId(1610874883)]
        string Caption
        {
            [DispId(1610874883)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;

            [DispId(1610874883)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }

        [DispId(1610874915)]
        string Tag
        {
            [DispId(1610874915)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;

            [DispId(1610874915)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }

        [DispId(1610874921)]
        bool Visible
        {
            [DispId(1610874921)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;

            [DispId(1610874921)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [param: In]
            set;
        }

        [DispId(1610940417)]
        CommandBarControls Controls { [DispId(1610940417)][MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)][return: MarshalAs(UnmanagedType.Interface)] get; }
    }

    /// <summary>
    /// Top-level bar. Its Controls collection is where Add places items, and FindControl searches
    /// it.
    /// </summary>
    [ComImport]
    [Guid("000C0304-0000-0000-C000-000000000046")]
    [TypeIdentifier]
    public interface CommandBar : _IMsoOleAccDispObj
    {
        [DispId(1610874883)]
        CommandBarControls Controls
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [DispId(1610874883)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        /// <summary>
        /// Each criterion left out is sent as Missing. The match comes back as a CommandBarControl,
        /// which callers may cast to CommandBarPopup to use members only a popup has.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [DispId(1610874887)]
        [return: MarshalAs(UnmanagedType.Interface)]
        CommandBarControl FindControl([In][Optional][MarshalAs(UnmanagedType.Struct)] object Type, [In][Optional][MarshalAs(UnmanagedType.Struct)] object Id, [In][Optional][MarshalAs(UnmanagedType.Struct)] object Tag, [In][Optional][MarshalAs(UnmanagedType.Struct)] object Visible, [In][Optional][MarshalAs(UnmanagedType.Struct)] object Recursive);

        [DispId(1610874910)]
        bool Visible
        {
            [DispId(1610874910)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;

            [DispId(1610874910)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [param: In]
            set;
        }
    }

    /// <summary>
    /// Click handler shape for command bar buttons. CancelDefault is marshaled In and Out, so a
    /// value the handler assigns is passed back to the event source.
    /// </summary>
    [TypeIdentifier("2df8d04c-5bfa-101b-bde5-00aa0044de52", "Microsoft.Office.Core._CommandBarButtonEvents_ClickEventHandler")]
    public delegate void _CommandBarButtonEvents_ClickEventHandler([In][MarshalAs(UnmanagedType.Interface)] CommandBarButton Ctrl, [In][Out] ref bool CancelDefault);
}
