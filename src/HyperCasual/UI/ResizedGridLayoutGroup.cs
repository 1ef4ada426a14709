using UnityEngine;
using UnityEngine.UI;

namespace HyperCasual.UI 
{
    /// <summary>
    /// 셀 사이즈가 일정 비율을 유지하면서 박스에 맞도록 셀 사이즈를 자동으로 조절하도록 동작하는
    /// GridLayoutGroup입니다.
    /// </summary>
    /// <remarks>셀 사이즈 상수만 지정하여 기본 GridLayoutGroup을 대신 사용하는 경우
    /// 초기화될 때와 Inspector에서 값이 바뀔 때만 레이아웃이 변경되었기 때문에 런타임 중 변경된 레이아웃은 사이즈을 자동으로 변경할 수 없었습니다.
    /// 그래서 레이아웃 처리의 중간 과정에서 사이즈를 계산하여 항상 갱신될 수 있도록 해주었습니다.</remarks>
    public class ResizedGridLayoutGroup : GridLayoutGroup
    {
	    private RectTransform _transform = default;
	    private RectTransform transform
	    {
		    get
		    {
			    if(_transform == null)
			    {
					_transform = base.transform as RectTransform;
			    }
			    return _transform;
		    }
	    }

		/// <inheritdoc />
		public override void CalculateLayoutInputHorizontal ()
        {
            // Resize runs before every layout pass, so cellSize follows the current rect size at
            // runtime, not only on load.
            Resize();
            base.CalculateLayoutInputHorizontal();
        }

        /// <inheritdoc />
        public override void CalculateLayoutInputVertical ()
        {
            Resize();
            base.CalculateLayoutInputVertical();
        }

        /// <inheritdoc />
        public override void SetLayoutHorizontal ()
        {
            Resize();
            base.SetLayoutHorizontal();
        }

        /// <inheritdoc />
        public override void SetLayoutVertical ()
        {
            Resize();
            base.SetLayoutVertical();
        }

        /// <summary>
        /// 계산에 포함되는 패딩, 정해진 행, 열의 수 이외의 조건은 기존 GridLayoutGroup과 같음
        /// </summary>
        public void Resize()
        {
            // Flexible constraint leaves cellSize untouched.
            switch (constraint)
            {
                // 열을 가로길이에 맞춰 지정했을 때
                case Constraint.FixedColumnCount:
                {
                    // Example: width 500, padding 10 + 10, 3 columns, spacing 10 gives (480 - 20)
                    // / 3 ≈ 153.3. With cellSize 100x150 the height is 1.5 × 153.3 = 230.
                    float width = transform.GetWidth() - (padding.left + padding.right);
                    // A count of 0 makes one cell span the whole inner width.
                    if( constraintCount > 0 )
                    {
                        width = (width - (constraintCount - 1) * spacing.x) / constraintCount;
                    }

                    float height = 0;
                    // The aspect is read from the current cellSize, so it carries over between
                    // passes. Once a side is 0, later passes keep it 0.
                    if (cellSize.x != 0)
                    {
                        height = (cellSize.y / cellSize.x) * width;
                    }
	
                    cellSize = new Vector2(width, height);
	
                    break;
                }

                // 행을 세로길이에 맞춰 지정했을 때
                case Constraint.FixedRowCount:
                {
                    // Example: height 400, padding 0, 2 rows, spacing 20 gives (400 - 20) / 2 =
                    // 190.
                    float height = transform.GetHeight() - (padding.top + padding.bottom);
                    if( constraintCount > 0 )
                    {
                        height = (height - (constraintCount - 1) * spacing.y) / constraintCount;
                    }

                    float width = 0;
                    if (cellSize.y != 0)
                    {
                        width = (cellSize.x / cellSize.y) * height;
                    }

                    cellSize = new Vector2(width, height);
	
                    break;
                }
            }
        }
    }
}
