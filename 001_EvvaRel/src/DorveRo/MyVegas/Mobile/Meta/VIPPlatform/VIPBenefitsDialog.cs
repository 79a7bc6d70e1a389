/*
 * Shows a scrollable grid comparing VIP tiers, with one column per tier and one row per benefit,
 * and lets the player drag it along one axis at a time. Start builds the column view models from
 * the controller's tier and bonus configurations, finds the TextMeshPro cells by their hierarchy
 * names, and fills them in SetUpMatrix. Drags come from an added InputHandler. PositionUpdated
 * moves the anchors with a rubber-band effect past the edges. TrackingStopped clamps and snaps to
 * the nearest column and row, then tweens there. PreviousOffset carries the settled position from
 * one drag to the next, so every drag offset is added to it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using DorveRo.Network.Models;
using TMPro;
using UnityEngine;

namespace DorveRo.MyVegas.Mobile.Meta.VIPPlatform {

    public class VIPBenefitsDialog : VIPInfoDialog {

        public BoxCollider2D MoveableArea;
        public GameObject UpDownAnchor;
        public GameObject ContentTitleRow;
        public GameObject LeftRightAnchor;
        public GameObject HighlightBoxes;
        public GameObject VerticalBarHandle;
        public GameObject HorizontalBarHandle;
        /// <summary>
        /// Inclusive range of tier indices turned into columns; CreateViewModels returns null if
        /// the minimum is below zero or the maximum is past the last bonus entry.
        /// </summary>
        public int VisibleRange_Minimum;
        public int VisibleRange_Maximum;

        private class ColumnViewModel {
            public string ContentColor {
                get;
                set;
            }
            public string ContentTitle {
                get;
                set;
            }
            public decimal ObtainAmount {
                get;
                set;
            }
            public int? StatusPeriod {
                get;
                set;
            }
            public decimal DailyMultiplier {
                get;
                set;
            }
            public decimal HourlyMultiplier {
                get;
                set;
            }
            public decimal PurchaseMultiplier {
                get;
                set;
            }
            public Boolean PrioritySupport {
                get;
                set;
            }
            public Boolean PersonalHost {
                get;
                set;
            }
        }

        private class SkinnableContentColumn {

            public TextMeshPro Title {
                get;
                set;
            }

            public TextMeshPro Obtain {
                get;
                set;
            }

            public TextMeshPro StatusPeriod {
                get;
                set;
            }

            public TextMeshPro Daily {
                get;
                set;
            }

            public TextMeshPro Hourly {
                get;
                set;
            }

            public TextMeshPro Purchase {
                get;
                set;
            }

            public TextMeshPro Priority {
                get;
                set;
            }

            public TextMeshPro Host {
                get;
                set;
            }

        }

        /// <summary>
        /// The axis a drag is locked to; it is chosen once per drag and reset to NONE when tracking
        /// stops.
        /// </summary>
        private enum SCROLLING_DIRECTION {
            NONE,
            HORIZONTAL,
            VERTICAL
        }

        private SCROLLING_DIRECTION _currentScrollDirection;

        private InputHandler _handler;

        private List<ColumnViewModel> _viewModels;
        private List<SkinnableContentColumn> _contentColumns;

        /// <summary>
        /// Geometry in local units: a drag must travel 10 units before an axis is chosen; x may
        /// range over MinLeft to 0 and y over 0 to MinBottom; the scrollbar handles travel to
        /// VerticalBarMax and HorizontalBarMax; snapping uses 200 by 80 cells.
        /// </summary>
        private float DistanceBeforeMove = 10f;
        private float MinLeft = -780f;
        private float MinBottom = 320f;
        private float VerticalBarMax = -270f;
        private float HorizontalBarMax = 400f;
        private float ColumnWidth = 200f;
        private float RowHeight = 80f;
        /// <summary>
        /// Exponent applied to the overshoot past an edge, so a value below 1 makes the drag give
        /// less the further it goes; also the tween time in seconds for snapping back.
        /// </summary>
        public float DragElasticityAmount = 0.8f;
        public float DragSnapbackDuration = 2f;

        /// <summary>
        /// The settled scroll position after the last release; live drag offsets are added to it.
        /// </summary>
        private Vector3 PreviousOffset = Vector3.zero;

        protected override void Start() {
            base.Start();

            _viewModels = CreateViewModels(this.Controller.Configuration, this.Controller.TierConfigurations, new KeyValuePair<int, int>(VisibleRange_Minimum, VisibleRange_Maximum));
            _contentColumns = CreateSkinnableContentColumns();

            Trace.TraceInformation("VIEW MODELS {0} CONTENT MODELS {1}", _viewModels.Count, _contentColumns.Count);

            _handler = this.gameObject.AddComponent<InputHandler>();

            _handler.PositionUpdated += UpdateScrollablePositions;
            _handler.TrackingStopped += StopTrackingAtPosition;
            _handler.SetVisualDebug(false);

            MeshRenderer[] all = this.HighlightBoxes.transform.GetComponentsInChildren<MeshRenderer>(true);

            // Tier is 1-based, and the highlight box and the column offset use a 0-based index.
            int activeIndex = this.Controller.Status.Tier - 1;

            this.SetActiveChildFromArray(all, activeIndex);

            Vector3 resetRow = this.ContentTitleRow.transform.localPosition;
            Vector3 resetColumn = this.LeftRightAnchor.transform.localPosition;

            // Scrolls so the current tier's column sits second from the left, clamped to 0 to 4
            // columns. Tier 4 gives index 3, offset 2 and x = -400; tier 1 gives offset 0.
            int columnOffset = Math.Max(activeIndex - 1, 0);
            columnOffset = Math.Min(columnOffset, 4);

            resetColumn.x = 0 - (ColumnWidth * columnOffset);

            this.ContentTitleRow.transform.localPosition = new Vector3(resetColumn.x, resetRow.y, resetRow.z);
            this.LeftRightAnchor.transform.localPosition = new Vector3(resetColumn.x, resetColumn.y, resetColumn.z);

            // Seeds the drag origin with the initial scroll, so the first drag starts from the
            // shown position rather than from zero.
            PreviousOffset.x = resetColumn.x;

            _currentScrollDirection = SCROLLING_DIRECTION.NONE;

            SetUpMatrix();
        }

        /// <summary>
        /// Detaches both handlers from the InputHandler before dropping it, so no later input event
        /// reaches this destroyed dialog.
        /// </summary>
        protected void OnDestroy() {

            this._contentColumns.Clear();
            this._contentColumns = null;
            this._viewModels.Clear();
            this._viewModels = null;

            _handler.TrackingStopped -= StopTrackingAtPosition;
            _handler.PositionUpdated -= UpdateScrollablePositions;
            _handler = null;

            base.OnDestroy();
        }

        /// <summary>
        /// Picks the drag axis on the first movement that reaches DistanceBeforeMove. x is tested
        /// first, so a diagonal move of (12, 15) locks to horizontal. Below the threshold the whole
        /// offset is zeroed, so small jitters do not move the grid. After locking, the other
        /// component is always zeroed until the drag ends.
        /// </summary>
        private Vector3 LockOffsetBasedOnScrollDirection(Vector3 offset) {

            if (_currentScrollDirection == SCROLLING_DIRECTION.NONE) {
                if (Math.Abs(offset.x) >= DistanceBeforeMove) {
                    _currentScrollDirection = SCROLLING_DIRECTION.HORIZONTAL;
                } else {
                    if (Math.Abs(offset.y) >= DistanceBeforeMove) {
                        _currentScrollDirection = SCROLLING_DIRECTION.VERTICAL;
                    } else {
                        offset = Vector3.zero;
                    }
                }
            }

            if (_currentScrollDirection == SCROLLING_DIRECTION.HORIZONTAL) {
                offset.y = 0;
            } else {
                if (_currentScrollDirection == SCROLLING_DIRECTION.VERTICAL) {
                    offset.x = 0;
                }
            }
            return offset;
        }

        /// <summary>
        /// Live drag update: adds the locked offset to the settled position and applies rubber-band
        /// limits. It moves only the anchors on the locked axis, or both when no axis is locked
        /// yet, in which case the offset is just PreviousOffset.
        /// </summary>
        private void UpdateScrollablePositions(Vector3 offset) {

            offset = LockOffsetBasedOnScrollDirection(offset);
            offset += PreviousOffset;

            offset = AdjustPositionDueToBounds(offset);

            // The title row and the content columns share the same x, so the headers stay aligned
            // with their columns.
            if (_currentScrollDirection != SCROLLING_DIRECTION.VERTICAL) {
                /*
                *	X-AXIS MOVABLE REGIONS
                */
                Vector3 RowValue = ContentTitleRow.transform.localPosition;
                Vector3 ColumnValue = LeftRightAnchor.transform.localPosition;
                ContentTitleRow.transform.localPosition = new Vector3(offset.x, RowValue.y, RowValue.z);
                LeftRightAnchor.transform.localPosition = new Vector3(offset.x, ColumnValue.y, ColumnValue.z);
            }

            if (_currentScrollDirection != SCROLLING_DIRECTION.HORIZONTAL) {
                /*
                *	Y-AXIS MOVABLE REGIONS
                */
                Vector3 UpAndDownValue = UpDownAnchor.transform.localPosition;
                UpDownAnchor.transform.localPosition = new Vector3(UpAndDownValue.x, offset.y, UpAndDownValue.z);
            }

            UpdateScrollbarsForOffset(offset);

        }

        /// <summary>
        /// Rubber-band effect: inside the bounds the value passes through unchanged, and only the
        /// overshoot is raised to DragElasticityAmount. With 0.8, x = 100 becomes about 39.8, and x
        /// = -880 (100 past MinLeft) becomes about -819.8. y behaves the same way against 0 and
        /// MinBottom.
        /// </summary>
        private Vector3 AdjustPositionDueToBounds(Vector3 vectorIncoming) {

            Vector3 vectorOut = vectorIncoming;

            if (vectorOut.x > 0) {
                vectorOut.x = (float)Math.Pow(vectorOut.x, DragElasticityAmount);
            } else {
                if (vectorOut.x < MinLeft) {
                    float diff = MinLeft - vectorOut.x;
                    diff = (float)Math.Pow(diff, DragElasticityAmount);
                    vectorOut.x = MinLeft - diff;
                }
            }

            if (vectorOut.y < 0) {
                vectorOut.y = ((float)Math.Pow((-vectorOut.y), DragElasticityAmount) * -1.0f);
            } else {
                if (vectorOut.y > MinBottom) {
                    float diff = vectorOut.y - MinBottom;
                    diff = (float)Math.Pow(diff, DragElasticityAmount);
                    vectorOut.y = MinBottom + diff;
                }
            }

            return vectorOut;
        }

        /// <summary>
        /// Rounds to the nearest cell. The sum is cast to int before the integer division, so it
        /// truncates. x = -330 gives (330 + 100) / 200 = 2 and x = -400; y = 130 gives (130 + 40) /
        /// 80 = 2 and y = 160.
        /// </summary>
        private Vector3 AdjustPositionDueToGrid(Vector3 vectorIncoming) {

            Vector3 vectorOut = vectorIncoming;

            int Quotient_X = (int)((-vectorOut.x) + (ColumnWidth * 0.5f)) / (int)ColumnWidth;
            int Quotient_Y = (int)((vectorOut.y) + (RowHeight * 0.5f)) / (int)RowHeight;

            vectorOut.x = -Quotient_X * ColumnWidth;
            vectorOut.y = Quotient_Y * RowHeight;

            Trace.TraceInformation("--Snap Rows/Columns to [" + Quotient_X + ", " + Quotient_Y + "] => " + vectorOut.ToString());

            return vectorOut;

        }

        /// <summary>
        /// Release handler: rebuilds the position the drag showed, then hard-clamps it into the
        /// bounds and snaps it to the grid.
        /// </summary>
        private void StopTrackingAtPosition(Vector3 offset) {

            //snap what currently is displayed to the grid on release
            offset = LockOffsetBasedOnScrollDirection(offset);
            offset += PreviousOffset;

            // The elastic pass must come first so the snap starts from where the grid was visibly
            // drawn, not from the raw finger position.
            offset = AdjustPositionDueToBounds(offset);

            //adjust for max/min bounding box - MinLeft <= Offset.X <= 0.0f
            offset.x = Math.Min(offset.x, 0f);
            offset.x = Math.Max(offset.x, MinLeft);

            //adjust for max/min bounding box - 0.0f <= Offset.Y <= MinBottom
            offset.y = Math.Min(offset.y, MinBottom);
            offset.y = Math.Max(offset.y, 0f);

            //adjust to the nearest column and row
            offset = AdjustPositionDueToGrid(offset);

            Vector3 RowValue = ContentTitleRow.transform.localPosition;
            Vector3 ColumnValue = LeftRightAnchor.transform.localPosition;
            Vector3 UpAndDownValue = UpDownAnchor.transform.localPosition;

            // Tweens only when the shown position is more than 1 unit from the target, so a drag
            // released already on a cell starts no tween.
            if (Math.Abs(RowValue.x - offset.x) > 1f) {
                Trace.TraceInformation("Snapping back horizontally!");
                ContentTitleRow.transform.localPositionTo(DragSnapbackDuration, new Vector3(offset.x, RowValue.y, RowValue.z), false).easeType = GoEaseType.BackOut;
                LeftRightAnchor.transform.localPositionTo(DragSnapbackDuration, new Vector3(offset.x, ColumnValue.y, ColumnValue.z), false).easeType = GoEaseType.BackOut;
            }

            if (Math.Abs(UpAndDownValue.y - offset.y) > 1f) {
                Trace.TraceInformation("Snapping back vertically!");
                UpDownAnchor.transform.localPositionTo(DragSnapbackDuration, new Vector3(UpAndDownValue.x, offset.y, UpAndDownValue.z), false).easeType = GoEaseType.BackInOut;
            }

            // The target becomes the new origin at once, even while the tween still runs, and the
            // scrollbars jump to the target.
            PreviousOffset = offset;

            this.UpdateScrollbarsForOffset(offset);

            // Unlocks the axis so the next drag chooses again.
            _currentScrollDirection = SCROLLING_DIRECTION.NONE;
        }

        /// <summary>
        /// Maps the scroll position to a 0 to 1 fraction of each range and places the handles along
        /// their tracks. x = -390 gives -390 / -780 = 0.5 and a horizontal handle at 200. Overshoot
        /// during a rubber-band drag is clamped, so the handles stop at their ends.
        /// </summary>
        private void UpdateScrollbarsForOffset(Vector3 offset) {
            float offsetVert = offset.y / MinBottom;
            offsetVert = Math.Max(0, offsetVert);
            offsetVert = Math.Min(1, offsetVert);
            Vector3 VerticalPos = VerticalBarHandle.transform.localPosition;
            VerticalPos.y = offsetVert * VerticalBarMax;
            VerticalBarHandle.transform.localPosition = VerticalPos;

            float offsetHor = offset.x / MinLeft;
            offsetHor = Math.Max(0, offsetHor);
            offsetHor = Math.Min(1, offsetHor);
            Vector3 HorizontalPos = HorizontalBarHandle.transform.localPosition;
            HorizontalPos.x = offsetHor * HorizontalBarMax;
            HorizontalBarHandle.transform.localPosition = HorizontalPos;
        }

        /// <summary>
        /// Pairs content column x with view model x by position, so the view model list must have
        /// at least as many entries as there are content columns. For each cell it passes the
        /// cell's current text, the new value, the tier title and the tier's colour string to
        /// FormatRichTextObject.
        /// </summary>
        private void SetUpMatrix() {

            for (int x = 0; x < _contentColumns.Count; x++) {
                SkinnableContentColumn thiscolumn = _contentColumns[x];
                ColumnViewModel thiscontent = _viewModels[x];

                string basecontent = thiscontent.ContentTitle;
                string highContrast = thiscontent.ContentColor;

                FormatRichTextObject(thiscolumn.Title, thiscolumn.Title.text, thiscontent.ContentTitle, basecontent, highContrast);
                FormatRichTextObject(thiscolumn.Obtain, thiscolumn.Obtain.text, FormatDisplayNumbers(thiscontent.ObtainAmount), basecontent, highContrast);

                // A null StatusPeriod, which CreateViewModels sets when the duration is under one
                // day, shows as "-".
                string expireField = thiscontent.StatusPeriod.HasValue ? string.Format("{0}", thiscontent.StatusPeriod) : "-";
                FormatRichTextObject(thiscolumn.StatusPeriod, thiscolumn.StatusPeriod.text, expireField, basecontent, highContrast);

                string dailyField = ShowPercentOrSkip(thiscontent.DailyMultiplier, "-");
                FormatRichTextObject(thiscolumn.Daily, thiscolumn.Daily.text, dailyField, basecontent, highContrast);

                string hourlyField = ShowPercentOrSkip(thiscontent.HourlyMultiplier, "-");
                FormatRichTextObject(thiscolumn.Hourly, thiscolumn.Hourly.text, hourlyField, basecontent, highContrast);

                string purchaseField = ShowPercentOrSkip(thiscontent.PurchaseMultiplier, "-");
                FormatRichTextObject(thiscolumn.Purchase, thiscolumn.Purchase.text, purchaseField, basecontent, highContrast);

                // Boolean benefits show "X" when granted and empty text otherwise.
                string priorityField = thiscontent.PrioritySupport ? "X" : string.Empty;
                FormatRichTextObject(thiscolumn.Priority, thiscolumn.Priority.text, priorityField, basecontent, highContrast);

                string hostField = thiscontent.PersonalHost ? "X" : string.Empty;
                FormatRichTextObject(thiscolumn.Host, thiscolumn.Host.text, hostField, basecontent, highContrast);

            }

        }

        /// <summary>
        /// Turns a multiplier into a whole percentage, so 1.5 becomes "150%". Convert.ToInt32 on a
        /// decimal rounds to the nearest integer, with halves going to the even one. Exactly zero
        /// returns valueIfZero instead of "0%".
        /// </summary>
        private string ShowPercentOrSkip(decimal incomingPercent, string valueIfZero) {
            string multOutput;
            if (incomingPercent != 0) {

                int mult = Convert.ToInt32((incomingPercent * 100));
                multOutput = string.Format("{0}%", mult);
            } else {
                multOutput = valueIfZero;
            }

            return multOutput;

        }


        /// <summary>
        /// Builds one model per tier index from visibleRange.Key to visibleRange.Value inclusive.
        /// It returns null when the two config lists differ in length or the range falls outside
        /// them.
        /// </summary>
        private List<ColumnViewModel> CreateViewModels(
            VIPConfig config, VIPBonuses tiers, KeyValuePair<int, int> visibleRange) {

            List<VIPTier> tierConfigs = config.TierEntries;
            List<VIPTierBonus> bonusConfigs = tiers.TierBonuses;

            if (tierConfigs.Count != bonusConfigs.Count) {
                Trace.TraceWarning("NUMBER OF TIERS IN DATABASE CONFIG DO NOT MATCH THOSE IN THE EXCEL CONFIG, CHECK THE SERVER CONFIGS");
                return null;
            }

            // The loop runs Key up to and including Value, so Value is an inclusive end and
            // must not exceed Count-1.
            if (visibleRange.Key < 0 || visibleRange.Value > bonusConfigs.Count - 1) {
                Trace.TraceWarning("INVALID VISIBLE RANGE SET, CHECK PREFAB SERIALIZED VALUES");
                return null;
            }

            List<ColumnViewModel> visibleModels = new List<ColumnViewModel>();

            for (int x = visibleRange.Key; x <= visibleRange.Value; x++) {
                // Matches the tier and bonus entries by their Tier field equal to x, not by list
                // position.
                KeyValuePair<VIPTier, VIPTierBonus> item = GetTierByIndexFromList(tierConfigs, bonusConfigs, x);

                ColumnViewModel newModel = new ColumnViewModel();
                // The colour key comes from the bonus entry's Tier, and the column title is the
                // bonus entry's TierColor text.
                newModel.ContentColor = VIPInfoDialog.TIER_COLORS[item.Value.Tier];
                newModel.ContentTitle = item.Value.TierColor;
                // Unlike the other fields, the amount to obtain is read by list position, from the
                // entry just before index x.
                newModel.ObtainAmount = tierConfigs[x - 1].TierUpAmount;
                newModel.StatusPeriod = item.Key.DurationDays;
                if (newModel.StatusPeriod.Value < 1) {
                    newModel.StatusPeriod = null;
                }
                newModel.DailyMultiplier = item.Value.DailyBonusMultiplier;
                newModel.HourlyMultiplier = item.Value.HourlyBonusMultiplier;
                newModel.PurchaseMultiplier = item.Value.PurchaseBundleMultiplier;
                newModel.PrioritySupport = item.Value.HasPrioritySupport;
                newModel.PersonalHost = item.Value.HasPersonalHost;

                visibleModels.Add(newModel);
            }

            return visibleModels;
        }

        /// <summary>
        /// Always produces seven columns, in order. Iteration x pairs the title under a parent
        /// named Content0x with cells under ContentColumn0(x+1), so x = 1 pairs Content01 with
        /// ContentColumn02.
        /// </summary>
        private List<SkinnableContentColumn> CreateSkinnableContentColumns() {

            List<SkinnableContentColumn> modelSet10x7s = new List<SkinnableContentColumn>();

            // Passing true includes inactive objects, so cells hidden in the prefab are still
            // found.
            TextMeshPro[] childTitlesOnly = ContentTitleRow.GetComponentsInChildren<TextMeshPro>(true);
            TextMeshPro[] childContentOnly = LeftRightAnchor.GetComponentsInChildren<TextMeshPro>(true);

            for (int x = 1; x < 8; x++) {
                string rootTitleName = string.Format("Content0{0}", x);
                string rootColumnName = string.Format("ContentColumn0{0}", x + 1);
                SkinnableContentColumn modelRow = CreateSkinnableContentModel(childTitlesOnly, childContentOnly, rootTitleName, rootColumnName);

                modelSet10x7s.Add(modelRow);
            }

            return modelSet10x7s;
        }

        /// <summary>
        /// Linear search of both lists. If several entries share the index, the last one wins. If
        /// none matches, that side of the pair is null.
        /// </summary>
        private KeyValuePair<VIPTier, VIPTierBonus> GetTierByIndexFromList(List<VIPTier> tiers, List<VIPTierBonus> bonuses, int index) {
            VIPTier OutTier = null;
            VIPTierBonus OutBonus = null;

            foreach (VIPTier item in tiers) {
                if (item.Tier == index) {
                    OutTier = item;
                }
            }

            foreach (VIPTierBonus item in bonuses) {
                if (item.Tier == index) {
                    OutBonus = item;
                }
            }

            return new KeyValuePair<VIPTier, VIPTierBonus>(OutTier, OutBonus);
        }

        /// <summary>
        /// Fills one column by name matching. The title is the TextMeshPro whose parent is named
        /// titleHeader. A cell belongs to the column when its grandparent is named columnHeader,
        /// and its row comes from the last character of its parent's name.
        /// </summary>
        private SkinnableContentColumn CreateSkinnableContentModel(
            TextMeshPro[] titleRow, TextMeshPro[] allContents, string titleHeader, string columnHeader) {

            SkinnableContentColumn newArea = new SkinnableContentColumn();

            //Title Row set
            for (int x = 0; x < titleRow.Length; x++) {
                TextMeshPro thisText = titleRow[x];
                if (thisText.transform.parent.name == titleHeader) {
                    newArea.Title = thisText;
                }
            }

            //Generate a list of TextMeshPro objects that are required for this column
            Dictionary<int, TextMeshPro> dict = new Dictionary<int, TextMeshPro>();

            for (int x = 0; x < allContents.Length; x++) {
                TextMeshPro thisText = allContents[x];
                if (thisText.transform.parent.parent.name == columnHeader) {
                    string fullName = thisText.transform.parent.name;

                    // Only a trailing digit works, since Convert.ToInt32 throws on any other
                    // character. A duplicate digit overwrites the earlier cell, and the digits 1
                    // to 7 map to rows in the switch below.
                    int index = Convert.ToInt32(fullName[fullName.Length - 1].ToString());
                    dict[index] = thisText;
                }
            }

            foreach (KeyValuePair<int, TextMeshPro> kv in dict) {
                switch (kv.Key) {
                    case 1:
                        newArea.Obtain = kv.Value;
                        break;
                    case 2:
                        newArea.StatusPeriod = kv.Value;
                        break;
                    case 3:
                        newArea.Daily = kv.Value;
                        break;
                    case 4:
                        newArea.Hourly = kv.Value;
                        break;
                    case 5:
                        newArea.Purchase = kv.Value;
                        break;
                    case 6:
                        newArea.Priority = kv.Value;
                        break;
                    case 7:
                        newArea.Host = kv.Value;
                        break;
                    // Digits 0, 8 and 9 are only logged, so the cell is left unassigned.
                    default:
                        Trace.TraceWarning("KEY {0} IS INVALID", kv.Key);
                        break;
                }
            }

            return newArea;

        }
    }

}
