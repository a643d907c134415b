/*
 * Scrolls a vertical grid of image tiles by touch, keeping only RowsPerView+1 rows instantiated
 * and loading each tile's sprite from Resources by index. Start builds the first rows and starts
 * checkVerticalSwipes, which reads the first touch every frame and keeps feeding a decaying delta
 * after a release. UpdateTileScrollPositioning moves the container. Each time the row at the
 * scroll position changes, it destroys one row at one end of _tiles and creates one at the other
 * end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Teldelix.Dalvatia.UI
{
	public class LargeImageScroller : MonoBehaviour
	{
		public GameObject tilePrefab;
		public Transform rootContainer;
		public string filePath;
		public string filename;
		public int lastFileIndex;
		public float imageSize;
		public int imagesPerRow = 4;
		public int RowsPerView = 4;
		public int maxScrollPosition = 5000;
		public float topBufferAmount = 1f;

		public int _currentRowIndex = 0;

		private float _maxScrollTime = 1.5f;
		private float _scrollPosition = 0;
		private float _lastScrollDelta = 0;
		private float _currentScrollTime = 0;

		/// <summary>
		/// Rows are stored top row first. Each row swap removes and adds exactly imagesPerRow
		/// entries, so the list always holds whole rows.
		/// </summary>
		private List<Image> _tiles = new List<Image>();

		private int _topRowIndex = 0;
		private int _bottomRowIndex = 0;

		RectTransform _panelTransform;
		Vector2 _panelSize;

		private void Start()
		{
			_panelTransform = GetComponent<RectTransform>();
			topBufferAmount *= imageSize;

			for(int i = 0; i <= RowsPerView; i++)
			{
				CreateRowAt(i, false);
				_bottomRowIndex++;
			}

			_bottomRowIndex = RowsPerView;

			StartCoroutine(checkVerticalSwipes());
		}
		
		private void OnDestroy()
		{
			StopAllCoroutines();
		}

		private void UpdateTileScrollPositioning(float delta)
		{
			delta = Mathf.Clamp(delta, -500, 500);
			_scrollPosition = Mathf.Clamp(_scrollPosition + (int)delta, 0, maxScrollPosition);
			rootContainer.GetComponent<RectTransform>().anchoredPosition = new Vector2(-1365, _scrollPosition + 768);
			// This is the row at the top of the view. For example, scroll 600 with imageSize 256
			// gives row 2.
			int newIndex = (int)(_scrollPosition / imageSize);

			// Management: Moving down...
			if (delta > 0)
			{
				while (newIndex > _currentRowIndex)
				{
					_currentRowIndex++;

					for(int t = 0; t < imagesPerRow; t++)
					{
						Resources.UnloadAsset(_tiles[t].sprite);
						Destroy(_tiles[t].gameObject);
					}

					_tiles.RemoveRange(0, imagesPerRow);

					_topRowIndex++;
					_bottomRowIndex++;
					CreateRowAt(_bottomRowIndex, false);
					Resources.UnloadUnusedAssets();
				}
			}
			// Going up...
			else while (newIndex < _currentRowIndex)
			{
				_currentRowIndex--;
				for(int t = _tiles.Count - imagesPerRow; t < _tiles.Count; t++)
				{
					Resources.UnloadAsset(_tiles[t].sprite);
					Destroy(_tiles[t].gameObject);
				}

				_tiles.RemoveRange(_tiles.Count - imagesPerRow, imagesPerRow);

				_topRowIndex--;
				_bottomRowIndex--;
				CreateRowAt(_topRowIndex,true);
				Resources.UnloadUnusedAssets();
			}
		}

		void CreateRowAt(float rowIndex, bool insertAtHead)
		{
			for(float i = 0; i < imagesPerRow; i++)
			{
				float currentX = i * imageSize;
				float currentY = rowIndex * imageSize;
				// Position in the file sequence: row 2 with 4 images per row gives 8 + i, so
				// sprites load from filePath/filename8 through filename11.
				float imageIndex = (int)(rowIndex * imagesPerRow) + i;
				GameObject newTileObject = (GameObject)GameObject.Instantiate(tilePrefab);
				newTileObject.transform.SetParent(rootContainer);
				newTileObject.transform.localPosition = Vector3.zero;
				newTileObject.transform.localRotation = Quaternion.identity;
				newTileObject.transform.localScale = Vector3.one;

				string spritePath = filePath + "/" + filename + imageIndex;
				Sprite s = Resources.Load<Sprite>(spritePath);
				Image i2c = newTileObject.GetComponent<Image>();

				i2c.sprite = s;
				// Inserting each tile at index 0 stores a head row in reverse column order. Rows
				// are removed by whole index ranges, so nothing depends on that order.
				if (insertAtHead)
					_tiles.Insert(0, i2c);
				else
					_tiles.Add(i2c);
				
				newTileObject.transform.localPosition = new Vector3(currentX - _panelSize.x, -currentY);
			}
		}

		IEnumerator checkVerticalSwipes()
		{
			for(;;)
			{
				if(Input.touchCount > 0)
				{
					Touch t = Input.touches[0];
					switch(t.phase)
					{

						case TouchPhase.Began:
						case TouchPhase.Stationary:
							_currentScrollTime = 0f;
							break;
	
	
						case TouchPhase.Moved:
							_currentScrollTime = 0f;
							_lastScrollDelta = t.deltaPosition.y;
	
							UpdateTileScrollPositioning(_lastScrollDelta * 6);
							break;
							
						case TouchPhase.Ended:
							_currentScrollTime = _maxScrollTime;
							// Starts inertia: for the next _maxScrollTime seconds, the block below
							// keeps scrolling using this boosted delta.
							_lastScrollDelta *= 3.75f;
							break;
	
						default: break;
					}
				}

				if (_currentScrollTime > 0f)
				{
					_currentScrollTime = Math.Max(0.0f, _currentScrollTime - Time.unscaledDeltaTime);
					float time = (_maxScrollTime - _currentScrollTime) / _maxScrollTime;
					
					// Quadratic ease-out from 0 to 1, so the applied delta, last*(1 - ease),
					// decays to zero. Halfway through, ease is 0.75 and a quarter of the delta is
					// applied.
					float delta = -1 * time * (time - 2f);
					UpdateTileScrollPositioning((_lastScrollDelta - (delta * _lastScrollDelta)));
				}
				
				yield return null;
			}
		}
	}
}
