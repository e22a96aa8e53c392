/*
 * Recolors UI Text when run from the Repaint context menu. It covers the root objects of every
 * loaded scene plus two prefab lists. Each Text's RectTransform ancestors are checked upward until
 * the nearest panel that geometrically contains the text and has an enabled Image with a sprite.
 * If that sprite's name is listed, the text gets _textColor. Texts under _alwaysRepaintPrefabList
 * are given the color whatever panel they are in.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;


public class TextRepainter : MonoBehaviour {
	
	[SerializeField] private Color _textColor = new Color(1,1,1,1);
	[SerializeField] private List<GameObject> _prefabPanelList = new List<GameObject>();
	[SerializeField] private List<GameObject> _alwaysRepaintPrefabList = new List<GameObject>();
	/// <summary>
	/// Names of panel sprites whose contained texts should receive _textColor.
	/// </summary>
	[SerializeField] private List<string> _spritePanelNames = new List<string>();
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	[ContextMenu("Repaint")]
	private void ReplaceText()
	{
		// получение объекта сцены
		List<GameObject> obs = new List<GameObject>();
		// Collects the root objects of all loaded scenes, not only the active scene.
		for (int i =0; i < SceneManager.sceneCount; i++)
		{
			GameObject[] rootObjects = SceneManager.GetSceneAt(i).GetRootGameObjects();
			foreach (GameObject ob in rootObjects)
				obs.Add(ob);
		}
		
		foreach (GameObject ob in obs)
		{
			RepaintTexts(ob.transform);
		}
		
		foreach (GameObject prefab in _prefabPanelList)
		{
			RepaintTexts(prefab.transform);
		}
		
		foreach (GameObject prefab in _alwaysRepaintPrefabList)
		{
			RepaintTexts(prefab.transform, true);
		}
		
		
	}
	
	/// <summary>
	/// The first test covers normally oriented rects. The second test sorts each axis's min and max
	/// so that rects with negative width or height still compare. For example, xMin 10 with xMax 0
	/// is treated as the range 0..10.
	/// </summary>
	private bool Contain(Rect rectContains, Rect rectContained)
	{
		if(rectContains.xMin <= rectContained.xMin
		   && rectContains.yMin <= rectContained.yMin
		   && rectContains.xMax >= rectContained.xMax
		   && rectContains.yMax >= rectContained.yMax)
			return true;
		
		
		// Normalized comparison, covering the case where one rect has a flipped axis.
		if(Mathf.Min(rectContains.xMin, rectContains.xMax) <= Mathf.Min(rectContained.xMin, rectContained.xMax )
		   && Mathf.Min(rectContains.yMin, rectContains.yMax) <= Mathf.Min(rectContained.yMin, rectContained.yMax)
		   && Mathf.Max(rectContains.xMin, rectContains.xMax) >= Mathf.Max(rectContained.xMin, rectContained.xMax )
		   && Mathf.Max(rectContains.yMin, rectContains.yMax) >= Mathf.Max(rectContained.yMin, rectContained.yMax)
		   )
			return true;
		
		return false;
	}
	
	
	/// <summary>
	/// Recursive search upward from the text's parent. It stops when parent is null, which happens
	/// when parent.parent is not a RectTransform.
	/// </summary>
	private void ChangeColor(Text text, RectTransform parent)
	{
		if(parent!= null)// текущий объект проверки
		{
			// рассчет смещения объекта относительно родителя
			Vector2 diplacement = new Vector2();
			RectTransform child = text.rectTransform;
			
			// вычисление смещения глубоко в иерархии
			do
			{
				// Adds up the localPosition of the text and of each ancestor below parent. For
				// example, a text at (10,5) inside a group at (20,0) inside the panel gives
				// (30,5). Scale and rotation are not included.
				diplacement += new Vector2(child.localPosition.x, child.localPosition.y);
				child = child.parent.GetComponent<RectTransform>();
			}while(child != parent);
			
			
			// проверка что текст в родительской панели
			Rect parentRect = parent.rect;
			
			// The text's rect is shifted into the parent's local space so it can be compared with
			// parent.rect.
			Rect textRect = new Rect(text.rectTransform.rect.xMin + diplacement.x,
			                         text.rectTransform.rect.yMin + diplacement.y,
			                         text.rectTransform.rect.width,
			                         text.rectTransform.rect.height);
			
			if(Contain(parentRect,textRect))
			{
				if(parent.GetComponent<Image>() != null)
				{
					if(parent.GetComponent<Image>().enabled) // спарйт включен
					{
						if(parent.GetComponent<Image>().sprite != null)
						{
							// The first enabled, sprite-bearing panel that contains the text
							// decides the outcome. If its sprite is listed, the text is recolored.
							// If not, the search stops and the color is left alone. An enabled
							// Image with no sprite also ends the search.
							if(IsInNamelist(parent.GetComponent<Image>().sprite.name))// имя в списке
							{
								text.color = _textColor;
							}else
							{// второй спарйт панели
								return;
							}
							
						}
					}else{// спарйт не включен
						// A disabled Image does not count as a panel, so the search continues with
						// the next ancestor.
						ChangeColor(text, parent.parent as RectTransform);
					}
					
				}else{ // есть текст но нет спарйта
					ChangeColor(text, parent.parent as RectTransform);
				}
				
				
			}else// текст не внутри родителя
				ChangeColor(text,parent.parent as RectTransform);
			
		}
		
		return;
	}
	
	
	private void RepaintTexts(Transform trns, bool alwaysRepaint = false)
	{
		// получаем список всех текстов
		List<Text> texts = FindAllComponents<Text>(trns);
		
		foreach (Text text in texts) // обойти список текстов
		{
			// Always-repaint texts are colored before the panel search, so they end up with
			// _textColor whatever ChangeColor finds.
			if(alwaysRepaint)
				text.color = _textColor;
			
			RectTransform parent = (RectTransform)text.rectTransform.parent;
			ChangeColor(text, parent);
		}
	}
	
	/// <summary>
	/// Collects T components from trns and from its descendants by calling itself recursively on
	/// each child.
	/// </summary>
	private List<T> FindAllComponents<T>(Transform trns)
	{
		List<T> texts = new List<T>();
		
		if(trns.GetComponent<T>() != null)
			texts.Add(trns.GetComponent<T>());
		
		for (int i = 0; i < trns.childCount; i++) {
			Transform childTrns = trns.GetChild(i);
			if(childTrns.GetComponent<T>() != null)
				texts.Add(childTrns.GetComponent<T>());
			
			List<T> NewTexts = FindAllComponents<T>(childTrns);
			foreach(T tex in NewTexts)
				texts.Add(tex);
		}
		
		return texts;
	}
	
	private bool IsInNamelist(string name)
	{
		// List.Find returns null for a string when no entry equals name, so this is a membership
		// test.
		if(_spritePanelNames.Find((string x)=>{return x == name;}) != null)
			return true;
		return false;
	}
}
