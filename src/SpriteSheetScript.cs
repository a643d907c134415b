using UnityEngine;

public class SpriteSheetScript : MonoBehaviour {

	public int colCount = 4;
	
	public int rowCount = 4;

  [SerializeField]
  private Material material;

	public int rowNumber = 0; //Zero Indexed
	
	public int colNumber = 0; //Zero Indexed

	public int totalCells = 4;
	
	private Vector2 offset;

  public int fps = 10;

  // Update is called once per frame
  void Update ()
  {
    // Fields are read every frame, so inspector changes show at once; totalCells and colCount must
    // not be zero.
    SetSpriteAnimation(colCount ,rowCount ,rowNumber ,colNumber ,totalCells ,fps);
  }

  /// <summary>
  /// At fps 10 and 2.35 s the index is 23; with 4 totalCells that is cell 3, column 3, row 0 of a
  /// four-column sheet.
  /// </summary>
  void SetSpriteAnimation(int colCount ,int rowCount ,int rowNumber ,int colNumber, int totalCells ,int fps )
  {
    //Calculate index
    var index = (int)(Time.time * fps);
    //Repeat when exhausting all cells
    index = index % totalCells;
    
    //Размер тайла
    var size = new Vector2(1.0f / colCount, 1.0f / rowCount);
    
    //split in X, Y
    var uIndex = index % colCount;
    var vIndex = index / colCount;

    //нормализованные коэффициенты
    float offsetX = (uIndex + colNumber) * size.x;
    // UV origin is bottom-left, so row 0 sits at the top: with 4 rows, size.y is 0.25 and row 0
    // starts at 0.75.
    float offsetY = (1.0f - size.y) - (vIndex + rowNumber) * size.y;
    //Смещение
    Vector2 offset = new Vector2(offsetX, offsetY);

    //Применяем новый x и y в смещении текстуры
    material.SetTextureOffset("_MainTex", offset);
    //Устанавливаем размер текстуры
    material.SetTextureScale("_MainTex", size);
  }
}
