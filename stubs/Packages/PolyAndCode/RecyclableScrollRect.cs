// Stand-in for PolyAndCode's RecyclableScrollRect (a UGUI list whose cells its data source fills): a cell per item, built a few a frame; the vertical bar at the top end reports the tail.
using System;
using System.Collections;
using System.Collections.Generic;
using PolyAndCode.UI.RecyclingSystem;
using UnityEngine;
using UnityEngine.UI;

namespace PolyAndCode.UI.RecyclingSystem
{
    /// <summary>Where a refresh's new items are: at the head (index 0, the bottom) or at the tail (the top).</summary>
    public enum AppendMode
    {
        HEAD,
        TAIL
    }

    public enum RecyclingState
    {
        RECYCLE_TAIL
    }
}

namespace PolyAndCode.UI
{
    /// <summary>A list cell the data source fills.</summary>
    public interface ICell
    {
    }

    public interface IRecyclableScrollRectDataSource
    {
        int GetItemCount();

        void SetCell(ICell cell, int index);
    }

    /// <summary>
    /// The list: item 0 at the bottom (the head), the last item at the top (the tail). Its vertical scroll bar runs from
    /// 0 at the head to 1 at the tail; reaching the tail is reported to the recycling-state listener.
    /// </summary>
    public class RecyclableScrollRect : MonoBehaviour
    {
        [SerializeField] private Transform content;
        [SerializeField] private GameObject PrototypeCell;
        [SerializeField] private Scrollbar verticalScrollbar;

        private IRecyclableScrollRectDataSource dataSource;
        private readonly List<ICell> cells = new List<ICell>();
        private Action<RecyclingState> recyclingStateListener;
        private Coroutine building;

        public bool IsInitialized { get; private set; }

        private void Awake()
        {
            PrototypeCell.SetActive(false);
            verticalScrollbar.onValueChanged.AddListener(OnScrollbarValueChanged);
        }

        public void Initialize(IRecyclableScrollRectDataSource dataSource, Action onCompleted, int cellsPerFrame)
        {
            IsInitialized = true;
            ReloadData(dataSource, onCompleted, cellsPerFrame);
        }

        /// <summary>Builds the cells of the data source's items anew, cellsPerFrame a frame, then calls back.</summary>
        public void ReloadData(IRecyclableScrollRectDataSource dataSource, Action onCompleted, int cellsPerFrame)
        {
            this.dataSource = dataSource;
            if (building != null)
            {
                StopCoroutine(building);
            }
            foreach (ICell cell in cells)
            {
                Destroy(((Component)cell).gameObject);
            }
            cells.Clear();
            building = StartCoroutine(BuildCells(Mathf.Max(1, cellsPerFrame), onCompleted));
        }

        private IEnumerator BuildCells(int cellsPerFrame, Action onCompleted)
        {
            while (cells.Count < dataSource.GetItemCount())
            {
                for (int i = 0; i < cellsPerFrame && cells.Count < dataSource.GetItemCount(); i++)
                {
                    AddCell();
                }
                yield return null;
            }
            building = null;
            onCompleted?.Invoke();
        }

        private void AddCell()
        {
            GameObject cellObject = Instantiate(PrototypeCell, content);
            cellObject.name = "Cell " + cells.Count;
            cellObject.SetActive(true);
            ICell cell = cellObject.GetComponent<ICell>();
            cells.Add(cell);
            dataSource.SetCell(cell, cells.Count - 1);
        }

        /// <summary>
        /// Fits the cells to the data source's items again and fills each. New items at the tail leave the view on the
        /// items it showed; new items at the head leave it where it was.
        /// </summary>
        public void RefreshData(AppendMode appendMode, Action onCompleted)
        {
            int oldCount = cells.Count;
            while (cells.Count > dataSource.GetItemCount())
            {
                Destroy(((Component)cells[cells.Count - 1]).gameObject);
                cells.RemoveAt(cells.Count - 1);
            }
            for (int i = 0; i < cells.Count; i++)
            {
                dataSource.SetCell(cells[i], i);
            }
            while (cells.Count < dataSource.GetItemCount())
            {
                AddCell();
            }
            if (appendMode == AppendMode.TAIL && cells.Count > 1 && oldCount > 0)
            {
                verticalScrollbar.SetValueWithoutNotify(verticalScrollbar.value * (oldCount - 1) / (cells.Count - 1));
            }
            onCompleted?.Invoke();
        }

        /// <summary>Scrolls the item of the index into view.</summary>
        public void ScrollToData(int index)
        {
            verticalScrollbar.value = cells.Count > 1 ? (float)index / (cells.Count - 1) : 0f;
        }

        public void StartListenRecyclingStateChange(Action<RecyclingState> listener)
        {
            recyclingStateListener = listener;
        }

        public void StopListenRecyclingStateChange()
        {
            recyclingStateListener = null;
        }

        private void OnScrollbarValueChanged(float value)
        {
            if (value >= 1f && cells.Count > 0)
            {
                recyclingStateListener?.Invoke(RecyclingState.RECYCLE_TAIL);
            }
        }
    }
}
