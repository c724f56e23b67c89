/*
 * Shows a timed popup with one database entry's title, as an enumerator that a coroutine can run.
 * It waits two seconds and looks up the title in the current TextManager language. If a title
 * exists, it picks the font, fills and shows the popup, and hides it five seconds later. The two
 * handlers only forward to other Wheelspedia methods.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using LanleLia.Text;

public partial class Wheelspedia : MonoBehaviour
{
	public virtual void Main()
	{
	}
	internal void  PauseAndShowHandler()
	{
		PauseAndShow ();
	}
	internal void  TitlePressedHandler()
	{
		TitlePressed ();
	}
	[Serializable]
	internal sealed class ShowTitleGenerator : Boo.Lang.GenericGenerator<WaitForSeconds>
	{
		internal int  index;
		
		internal Wheelspedia  self_;
		
		
		public ShowTitleGenerator(int index, Wheelspedia self_)
		{
			this.index = index;
			this.self_ = self_;
		}
		
		public override System.Collections.Generic.IEnumerator<WaitForSeconds> GetEnumerator()
		{
			return new ShowTitleGenerator.Enumerator(index, self_);
		}
		
		[Serializable]
		internal sealed class Enumerator : Boo.Lang.GenericGeneratorEnumerator<WaitForSeconds>, System.Collections.IEnumerator
		{
			internal string  lang;
			
			internal int  index;
			
			internal Wheelspedia  self_;
			
			
			public Enumerator(int index, Wheelspedia self_)
			{
				this.index = index;
				this.self_ = self_;
			}
			
			public override bool MoveNext()
			{
			    // _state moves through 0 at the start, 2 after the two-second wait, 3 after the
			    // five-second popup and 1 when finished; Yield stores the next state together with
			    // the wait to return.
			    switch (this._state)
			    {
			    case 1: 
			        return false;
			    
			    case 2: 
			        lang = TextManager.GetInstance().currLang;
			        // The current language is expected in WheelspediaLang; a missing one gives -1,
			        // and that value is then used as the definitions index.
			        self_.currentLanguageIndex = Array.IndexOf(self_.WheelspediaLang, lang);
			        if (self_.Database[index].definitions[self_.currentLanguageIndex].title != string.Empty)
			        {
			            if (TextManager.GetInstance().needSpecialFont())
			                self_.popupText.GetComponentInChildren<ChangeFont>().ChangeFontToArial();
			            else
			                self_.popupText.GetComponentInChildren<ChangeFont>().ChangeFontToNormal();
			            // The title is URL-unescaped before display, so percent escapes in the
			            // stored text appear as their characters.
			            self_.popupText.text = WWW.UnEscapeURL(self_.Database[index].definitions[self_.currentLanguageIndex].title);
			            self_.popup.SetActive(true);
			            return Yield(3, new WaitForSeconds(5));
			        }
			        // An empty title ends the sequence at once without showing the popup.
			        YieldDefault(1);
			        return false;
			    
			    case 3: 
			        self_.popup.SetActive(false);
			        YieldDefault(1);
			        return false;
			    
			    default: 
			        return Yield(2, new WaitForSeconds(2));
			    }
			}
		}
	}
}
