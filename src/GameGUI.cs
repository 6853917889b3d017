/*
 * Keeps named lists of immediate-mode GUI elements, draws them on every OnGUI pass and turns
 * clicks, taps and button presses into callbacks. Every rect is stored in a 960x544 design space
 * and scaled per axis to the real screen. Other code creates, updates, shows, hides and removes
 * elements by name through the public methods. Each element is a struct, so every change copies
 * the entry out of its list, edits the copy and writes it back. Update moves story dialogs to
 * their next page on input. OnGUI draws in a fixed layer order and runs at most one callback per
 * mouse-up event, and clickedOn and isCursorOverButtons map mouse and touch positions into the
 * same scaled rects.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameGUI : MonoBehaviour {
	// Fast acces Resolution
	public const short WIDTH = 960;
	public const short HEIGHT = 544;

	public GUIStyle buttonStyle;
	public GUIStyle labelStyle;
	public GUIStyle labelBottomMiddle;
	public GUIStyle alertStyle;
	public GUIStyle questionStyle;
	public GUIStyle informationStyle;

	/// <summary>
	/// Refreshed at the start of every OnGUI pass. clickedOn, formatRectAspectRatio, createProgress
	/// and isCursorOverButtons read the values from the latest pass, and before the first pass they
	/// are 0.
	/// </summary>
	private float w, h; // screen height and width
	private float wr, hr; // ratios (current to default)

	/// <summary>
	/// Font sizes at the design resolution. OnGUI multiplies them by a whole-number scale factor.
	/// </summary>
	public int buttonFontSize = 50;
	public int labelFontSize = 40;

	public Rect cutRatio = new Rect (0, 0, 264, 64);
	public Rect originRatio = new Rect (10, 10, 264, 64);

	/// <summary>
	/// Each list holds structs looked up by name. The create methods skip a name already present in
	/// the same list, so a name is unique within one list but may repeat across lists.
	/// </summary>
	private List<Button> buttons = new List<Button> ();
	private List<Label> labels = new List<Label> ();
	private List<Image> images = new List<Image> ();
	private List<Warning> warnings = new List<Warning> ();
	private List<Question> questions = new List<Question> ();
	private List<Information> informations = new List<Information> ();
	private List<Progress> progresses = new List<Progress> ();
	private List<Story> stories = new List<Story> ();
	/// <summary>
	/// Set as GUI.color, so elements draw at 90 percent opacity unless a later step changes the
	/// colour.
	/// </summary>
	private Color alpha = new Color(1, 1, 1, 0.9f);
	/// <summary>
	/// Shared by every image button. OnGUI puts each button's texture into its background just
	/// before drawing that button.
	/// </summary>
	private static GUIStyle nostyle = new GUIStyle();

	private void Start() {
		// Stretching lets the background texture fill the whole button rect.
		nostyle.stretchWidth = nostyle.stretchHeight = true;
	}

	private void Update() {
		if (stories.Count > 0) {
			for (int j = 0; j < stories.Count; j++) {
				Story story = stories[j];
				if (story.visible) {
					// A visible story moves on when its named input button is released, when the
					// left mouse button is released anywhere, or when Moga_Input reports the same
					// button name released.
					if (Input.GetButtonUp (story.inputButtonName) || Input.GetMouseButtonUp (0) || Moga_Input.GetButtonUp (story.inputButtonName)) {
						// pieces is a List, a reference type, so RemoveAt changes the list that
						// the stored story also holds.
						story.pieces.RemoveAt(0);

						// After the last page, endFunction runs first and then the story leaves
						// the list. Otherwise nextFunction runs while the new first page is in
						// place.
						if (story.pieces.Count == 0) {
							story.endFunction ();
							stories.Remove (stories[j]);
						} else {
							story.nextFunction ();
							stories [j] = story;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// The draw order sets layering: images and progress bars first, then labels, buttons,
	/// warnings, questions, notices and stories, so each later kind draws over the earlier ones.
	/// </summary>
	private void OnGUI() {
		GUI.color = alpha;

		w = Screen.width;
		h = Screen.height;

		// These ratios map design units to pixels. At 1920x1080, wr is 2 and hr is about 1.99.
		wr = w / WIDTH; // resolution ratio
		hr = h / HEIGHT;

		// Text scale
		buttonStyle.fontSize = (int)w / WIDTH * buttonFontSize;

		// The cast applies to w before the division by WIDTH, so the scale is a whole number. At
		// 1920 wide it is 2, labels get 80 and buttons 100. At 1280 wide it is 1 and they stay at
		// 40 and 50.
		int maxFontSize = (int)w / WIDTH * labelFontSize;

		alertStyle.fontSize = maxFontSize;
		questionStyle.fontSize = maxFontSize;
		labelStyle.fontSize = maxFontSize;

		// This uses the same whole-number scaling, driven by height: a screen 1088 high gives
		// factor 2 and size 60.
		informationStyle.fontSize = (int)h / HEIGHT * 30;

		Rect r = new Rect();

		// Images honour their visible flag. Each rect is scaled per axis, so it stretches with the
		// screen's aspect ratio.
		if (images.Count > 0) {
			for (int i = 0; i < images.Count; i++) {
				Image image = images [i];
				if (image.visible) {
					r.x = image.rect.x * wr;
					r.y = image.rect.y * hr;
					r.width = image.rect.width * wr;
					r.height = image.rect.height * hr;
					GUI.DrawTexture (r, image.texture);
				}
			}
		}

		// Only visible bars are drawn: the background at bgRect, then the bar inside barRect.
		if (progresses.Count > 0) {
			for (int i = 0; i < progresses.Count; i++) {
				Progress progress = progresses[i];

				if (progress.visible) {
					r.x = progress.bgRect.x * wr;
					r.y = progress.bgRect.y * hr;
					r.width = progress.bgRect.width * wr;
					r.height = progress.bgRect.height * hr;
					GUI.DrawTexture (r, progress.bgTexture);

					r.x = progress.barRect.x * wr;
					r.y = progress.barRect.y * hr;
					r.width = progress.barRect.width * wr * (progress.value / 100f);
					r.height = progress.barRect.height * hr;

					// The group is clipped to value percent of the bar width, while the texture
					// inside keeps the full width, so the bar is cut off rather than squeezed.
					// Width 200, wr 1 and value 25 give a 50-pixel group that shows the left
					// quarter of the texture.
					GUI.BeginGroup (r);
					GUI.DrawTexture (new Rect (0, 0, progress.barRect.width * wr, r.height), progress.barTexture);
					GUI.EndGroup ();
				}
			}
		}

		GUI.color = alpha;

		if (labels.Count > 0) {

			for (int i = 0; i < labels.Count; i++) {

				Label lb = labels [i];

				if (lb.visible) {
					r.x = lb.rect.x * wr;
					r.y = lb.rect.y * hr;
					r.width = lb.rect.width * wr;
					r.height = lb.rect.height * hr;

					// A texture label shows its image as the style's background. Clearing the
					// background afterwards stops the style, which other labels may share, from
					// carrying this texture into their draws.
					if (lb.texture != null) {
						lb.style.normal.background = lb.texture;
						GUI.Label (r, string.Empty, lb.style);
						lb.style.normal.background = null;
					} else {
						// Text labels resize their own style by whole multiples of the screen
						// height over 960. A screen 1080 high gives factor 1.
						lb.style.fontSize = (int)h / 960 * lb.fontSize;
						GUI.Label (r, lb.text, lb.style);
					}
				}
			}
		}

		// OnGUI runs several times a frame, so only the mouse-up event's pass may act. Set after
		// the first action runs in it, so only one element fires. Buttons are checked before
		// warnings and warnings before questions, so an earlier element wins an overlapping click.
		bool canCall = Event.current.type != EventType.MouseUp; // flag to prevent multiple calls

		if (buttons.Count > 0) {

			for (int i = 0; i < buttons.Count; i++) {
				Button b = buttons [i];

				// Disabled buttons are neither drawn nor clickable.
				if (b.enabled) {
					r.x = b.rect.x * wr;
					r.y = b.rect.y * hr;
					r.width = b.rect.width * wr;
					r.height = b.rect.height * hr;

					// resize button style
					if (b.style != null)
						b.style.fontSize = (int)h / 960 * b.fontSize;

					// TEXT and IMAGE buttons are drawn with GUI.Button. The callback runs only in
					// the mouse-up pass, and only if no earlier element has acted in that pass.
					if (b.type == Button.ButtonTypes.TEXT) {
						if (GUI.Button (r, b.text, b.style)) {
							if (canCall == false) {
								b.func ();
								canCall = true;
							}
						}
					} else if (b.type == Button.ButtonTypes.IMAGE) {
						// The style can be the shared nostyle, so the texture is set just for this
						// draw and cleared right after it.
						b.style.normal.background = b.texture;
						if (GUI.Button (r, string.Empty, b.style)) {
							if (canCall == false) {
								b.func ();
								canCall = true;
							}
						}
						b.style.normal.background = null; // remove image to avoid keeping it in memory
					} else if (b.type == Button.ButtonTypes.INVISIBLE) {
						// Invisible buttons draw nothing. They react to a left mouse release or an
						// ended touch anywhere in their scaled rect.
						if (canCall == false && clickedOn (b.rect)) {
							b.func ();
							canCall = true; // avoid clicking multiple GUI buttons in two frames
						}
					}
				}
			}
		}

		// Warnings have no visible flag, so each one is drawn on every pass until removeWarning
		// drops it.
		if (warnings.Count > 0) {
			for (int i = 0; i < warnings.Count; i++) {
				Warning warning = warnings [i];

				r.Set (warning.rect.x * wr, warning.rect.y * hr, warning.rect.width * wr, warning.rect.height * hr);

				GUI.Label (r, warning.text, alertStyle);

				// The click is tested against buttonRect, a click area with nothing drawn for it,
				// and not against the text rect. Running the function does not remove the warning
				// here.
				if (canCall == false && clickedOn (warning.buttonRect)) {
					canCall = true;
					warning.function ();
				}
			}
		}

		if (questions.Count > 0) {
			for (int i = 0; i < questions.Count; i++) {
				Question qt = questions [i];

				r.x = qt.rect.x * wr;
				r.y = qt.rect.y * hr;
				r.width = qt.rect.width * wr;
				r.height = qt.rect.height * hr;

				GUI.Label (r, qt.text, questionStyle);

				// Yes is tested before no, so a click that falls in both areas counts as yes.
				if (canCall == false) {
					if (clickedOn (qt.buttonYesRect)) {
						qt.yesFunction ();
						canCall = true;
					} else if (clickedOn (qt.buttonNoRect)) {
						canCall = true;
						qt.noFunction ();
					}
				}
			}
		}

		if (informations.Count > 0) {
			for (int i = 0; i < informations.Count; i++) {
				Information it = informations [i];

				r.x = it.rect.x * wr;
				r.y = it.rect.y * hr;
				r.width = it.rect.width * wr;
				r.height = it.rect.height * hr;

				// Seconds since creation. The notice fades in over the first half
				// of delay, holds at full for 0.2 s, then fades out. For delay 4: at t = 1 alpha
				// is 0.5, from 2 to 2.2 it is 1, and at t = 3 it is 0.25.
				float elapsed = Time.time - it.start;

				// When elapsed passes delay, the notice is removed by name and is not drawn.
				if (elapsed > it.delay) {
					removeInformation (it.name);
				} else {
					// GUI.color is saved and restored so the fade affects only this label.
					float opacity = 1;
					Color c = GUI.color;
					float half = it.delay / 2;

					if (elapsed < half) {
						opacity = elapsed / half;
					} else if (elapsed > half + 0.2f) {
						opacity = 1.0f - elapsed / it.delay;
					}

					if (opacity != 1) {
						GUI.color = new Color (1.0f, 1.0f, 1.0f, opacity);
					}

					GUI.Label (r, it.text, it.style);
					GUI.color = c;
				}
			}
		}

		// Each visible story draws its dialog background, the first remaining piece and the
		// character image. pieces must be non-empty while the story is in the list, because
		// pieces[0] is read.
		if (stories.Count > 0) {
			for (int i = 0; i < stories.Count; i++) {
				Story story = stories [i];
				if (story.visible) {
					r.x = story.dialogRect.x * wr;
					r.y = story.dialogRect.y * hr;
					r.width = story.dialogRect.width * wr;
					r.height = story.dialogRect.height * hr;

					GUI.DrawTexture (r, story.background);

					r.x = story.labelRect.x * wr;
					r.y = story.labelRect.y * hr;
					r.width = story.labelRect.width * wr;
					r.height = story.labelRect.height * hr;

					GUI.Label (r, story.pieces [0], story.textStyle);

					r.x = story.characterRect.x * wr;
					r.y = story.characterRect.y * hr;
					r.width = story.characterRect.width * wr;
					r.height = story.characterRect.height * hr;

					GUI.DrawTexture (r, story.characterImage);
				}
			}
		}
	}

	/// <summary>
	/// Converts a design-space rect to screen pixels using the ratios from the latest OnGUI pass.
	/// With wr = 2 and hr = 2, (10, 10, 264, 64) becomes (20, 20, 528, 128).
	/// </summary>
	private Rect formatRectAspectRatio(Rect rect) {
		return new Rect(rect.x * wr, rect.y * hr, rect.width * wr, rect.height * hr);
	}

	#region LABEL
	/// <summary>
	/// Text labels start hidden unless isVisible is true, and setLabelVisible shows them later. A
	/// name already in use leaves the existing label unchanged.
	/// </summary>
	public void createLabel(string name, string text, float x, float y, float width, float height, GUIStyle style, int fontSize, bool isVisible = false) {
		if (labels.FindIndex (l => l.name.Equals (name)) > -1) {
			return;
		}

		labels.Add (new Label (name, text, new Rect (x, y, width, height), style, fontSize, isVisible));
	}

	public void setLabelVisible(string name, bool isVisible) {
		int i = labels.FindIndex (label => label.name.Equals (name));

		if (i > -1) {
			// Label is a struct, so lb is a copy, and only writing it back into the list makes the
			// change stick. Every set and update method here follows this pattern, and each does
			// nothing for an unknown name.
			Label lb = labels [i];
			lb.visible = isVisible;
			labels [i] = lb;
		}
	}

	public void setImageVisible(string name, bool isVisible) {
		int i = images.FindIndex (image => image.name.Equals (name));

		if (i > -1) {
			Image img = images [i];
			img.visible = isVisible;
			images [i] = img;
		}
	}

	public void updateLabel(string name, string text) {
		int i = labels.FindIndex (label => label.name.Equals (name));

		if (i > -1) {
			Label lb = labels [i];
			lb.text = text;
			labels [i] = lb;
		}
	}

	public void updateLabel(string name, Rect rect) {
		int i = labels.FindIndex (label => label.name.Equals (name));

		if (i > -1) {
			Label lb = labels [i];
			lb.rect = rect;
			labels [i] = lb;
		}
	}

	public void updateLabelY(string name, float y) {
		int i = labels.FindIndex (label => (label.name.Equals (name)));

		if (i > -1) {
			Label lb = labels [i];
			lb.rect.y = y;	
			labels [i] = lb;
		}
	}
	#endregion

	#region BUTTON
	/// <summary>
	/// A disabled button stays in the list, but OnGUI skips it and callButtonFunction ignores it.
	/// </summary>
	public void setButtonEnabled(string name, bool isEnabled) {
		int i = buttons.FindIndex (button => button.name.Equals (name));

		if (i > -1) {
			Button b = buttons [i];
			b.enabled = isEnabled;
			buttons [i] = b;
		}
	}

	/// <summary>
	/// Runs the callback directly, with no click and no canCall check. An unknown or disabled name
	/// does nothing.
	/// </summary>
	public void callButtonFunction(string name) {
		int i = buttons.FindIndex (button => button.name.Equals (name));

		if (i > -1) {
			Button b = buttons [i];
			if (b.enabled == false) return;
			b.func ();
		}
	}

	public void updateButton(string name, string text) {
		int i = buttons.FindIndex (button => button.name.Equals (name));

		if (i > -1) {
			Button b = buttons [i];
			b.text = text;
			buttons [i] = b;
		}
	}

	public void updateButton(string name, Rect rect) {
		int i = buttons.FindIndex (button => button.name == name);

		if (i > -1) {
			Button b = buttons [i];
			b.rect = rect;
			buttons [i] = b;
		}
	}

	/// <summary>
	/// GUIStyle is a class, so the button holds the given style object itself, and OnGUI rewrites
	/// that object's fontSize on each pass.
	/// </summary>
	public void updateButton(string name, GUIStyle style) {
		int i = buttons.FindIndex (button => button.name == name);

		if (i > -1) {
			Button b = buttons [i];
			b.style = style;
			buttons [i] = b;
		}
	}

	public void updateButton(string name, Texture2D texture) {
		int i = buttons.FindIndex (button => button.name == name);

		if (i > -1) {
			Button b = buttons [i];
			b.texture = texture;
			buttons [i] = b;
		}
	}

	public void updateImage(string name, Rect rect) {
		int i = images.FindIndex (image => image.name == name);

		if (i > -1) {
			Image img = images [i];
			img.rect = rect;
			images [i] = img;
		}
	}

	public void updateImage(string name, Texture2D texture) {
		int i = images.FindIndex (image => image.name == name);

		if (i > -1) {
			Image img = images [i];
			img.texture = texture;
			images [i] = img;
		}
	}
		
	/// <summary>
	/// Texture labels always use labelBottomMiddle and start visible. OnGUI draws them as a
	/// background with no text.
	/// </summary>
	public void createImageLabel(string name, Texture2D texture, float x, float y, float width, float height) {
		if (labels.FindIndex (l => l.name.Equals (name)) > -1) {
			return;
		}

		labels.Add (new Label (name, texture, new Rect (x, y, width, height), labelBottomMiddle));
	}

	public void createImage(string name, Texture2D texture, float x, float y, float width, float height) {
		if (images.FindIndex (i => i.name.Equals (name)) > -1) {
			return;
		}

		images.Add (new Image (name, texture, new Rect (x, y, width, height)));
	}

	public void removeImage(string name) {
		images.RemoveAll (l => name.Equals (l.name));
	}
	#endregion

	/// <summary>
	/// A duplicate name returns a default Progress, with null name and textures, instead of the
	/// stored entry. value is read as a percentage of the bar width. cutRatio receives the bar rect
	/// scaled by the ratios from the latest OnGUI pass.
	/// </summary>
	public Progress createProgress(string name, Texture2D bgTexture, Texture2D barTexture, float bg_x, float bg_y, float bg_width, float bg_height, float bar_x, float bar_y, float bar_width, float bar_height, short value = 100, bool visible = false) {
		if (progresses.FindIndex (p => p.name.Equals (name)) > -1) {
			return new Progress ();
		}

		Progress pr = new Progress (name, value, new Rect (bg_x, bg_y, bg_width, bg_height), new Rect (bar_x, bar_y, bar_width, bar_height), bgTexture, barTexture, visible);
		progresses.Add (pr);
		cutRatio = new Rect (pr.barRect.x * wr, pr.barRect.y * hr, pr.barRect.width * wr, pr.barRect.height * hr);
		return pr;
	}

	public void setProgressVisible(string name, bool isVisible) {
		int i = progresses.FindIndex (progress => progress.name == name);

		if (i > -1) {
			Progress p = progresses [i];
			p.visible = isVisible;
			progresses [i] = p;
		}
	}

	public void updateProgress(string name, short value) {
		int i = progresses.FindIndex (progress => progress.name == name);

		if (i > -1) {
			Progress p = progresses [i];
			p.value = value;
			progresses [i] = p;
		}
	}

	public void removeProgress(string name) {
		progresses.RemoveAll (p => name.Equals (p.name));
	}

	public void removeLabel(string name) {
		labels.RemoveAll (l => name.Equals (l.name));
	}

	/// <summary>
	/// Uses the component-wide buttonStyle. The returned Button is a copy, so changing it does not
	/// change the stored entry; use the update methods for that. A duplicate name returns a default
	/// Button.
	/// </summary>
	public Button createButton(string name, int fontSize, float x, float y, float width, float height, string text, buttonFunction func) {
		if (buttons.FindIndex (b => b.name.Equals (name)) > -1)
			return new Button ();

		Button bt = new Button (name, fontSize, new Rect (x, y, width, height), text, func, buttonStyle);
		buttons.Add (bt);
		return bt;
	}

	/// <summary>
	/// Creates an INVISIBLE button with no style or text, which reacts only through clickedOn.
	/// </summary>
	public Button createButton(string name, Rect rect, buttonFunction func) {
		if (buttons.FindIndex (b => b.name.Equals (name)) > -1)
			return new Button ();

		Button bt = new Button (name, rect, func);
		buttons.Add (bt);
		return bt;
	}

	public void removeButton(string name) {
		buttons.RemoveAll (a => name.Equals (a.name));
	}

	/// <summary>
	/// All image buttons share nostyle, so they differ only by texture and rect.
	/// </summary>
	public Button createImageButton(string name, float x, float y, float width, float height, Texture2D texture, buttonFunction func) {
		if (buttons.FindIndex (b => b.name.Equals (name)) > -1)
			return new Button ();

		Button bt = new Button (name, new Rect (x, y, width, height), texture, func, nostyle);
		buttons.Add (bt);
		return bt;
	}

	/// <summary>
	/// Works like the text createButton with a style chosen by the caller, but returns nothing.
	/// </summary>
	public void createStyleButton(string name, float x, float y, float width, float height, string text, GUIStyle style, int fontSize, buttonFunction func) {
		if (buttons.FindIndex (b => b.name.Equals (name)) > -1) {
			return;
		}

		buttons.Add (new Button (name, fontSize, new Rect (x, y, width, height), text, func, style));
	}

	#region WARNING
	public void createWarning(string name, string text, buttonFunction func) {
		if (warnings.FindIndex (w => w.name.Equals (name)) > -1) {
			return;
		}

		// The text panel and the click area use fixed design coordinates. The click area lies in
		// the lower part of the panel.
		warnings.Add (new Warning (name, text, new Rect (206, 48, 428, 383), new Rect (347, 339, 160, 60), func));
	}

	public void removeWarning(string name) {
		warnings.RemoveAll (warning => warning.name.Equals (name));
	}
	#endregion

	#region QUESTION
	public void createQuestion(string name, string text, buttonFunction yesFunc, buttonFunction noFunc) {
		if (questions.FindIndex (q => q.name.Equals (name)) > -1) {
			return;
		}

		// These are fixed design rects: the dialog panel, then the yes area and the no area. The
		// no area sits to the left of the yes area, and both sit near the bottom of the panel.
		questions.Add (new Question (name, text, 
			new Rect (164, 99, 512, 290), new Rect (447, 286, 98, 101), new Rect (292, 287, 98, 101),
			yesFunc, noFunc));
	}

	public void removeQuestion(string name) {
		questions.RemoveAll (question => question.name.Equals (name));
	}
	#endregion

	#region STORY
	public void createStory(string name, List<string> storyParts, bool isVisible, float x1, float y1, float width1, float height1, GUIStyle labelStyle,
							float x2, float y2, float width2, float height2, Texture2D background, buttonFunction tapFunction, buttonFunction onComplete, string inputButtonName,
							float x3, float y3, float width3, float height3, Texture2D characterImage) {
		if (stories.FindIndex (s => s.name.Equals (name)) > -1) {
			return;
		}

		// The argument order matches the constructor: text rect and style, then dialog rect and
		// background.
		stories.Add (new Story (name, storyParts, isVisible, new Rect (x1, y1, width1, height1), labelStyle, 
			new Rect (x2, y2, width2, height2), background, tapFunction, onComplete, inputButtonName, 
			new Rect (x3, y3, width3, height3), characterImage));
	}

	public void updateStoryDialogRect(string name, Rect rect) {
		int i = stories.FindIndex (story => story.name == name);

		if (i > -1) {
			Story story = stories [i];
			story.dialogRect = rect;
			stories [i] = story;
		}
	}

	/// <summary>
	/// textStyle is a class object, so this changes the shared style directly, including for any
	/// other element that uses the same GUIStyle. OnGUI does not rescale it.
	/// </summary>
	public void updateStoryLabelFontSize(string name, int fontSize) {
		int i = stories.FindIndex (story => story.name == name);

		if (i > -1) {
			Story story = stories [i];
			story.textStyle.fontSize = fontSize;
			stories [i] = story;
		}
	}

	public void updateStoryLabelRect(string name, Rect rect) {
		int i = stories.FindIndex (story => story.name == name);

		if (i > -1) {
			Story story = stories [i];
			story.labelRect = rect;
			stories [i] = story;
		}
	}

	public void updateStoryCharacterRect(string name, Rect rect) {
		int i = stories.FindIndex (story => story.name == name);

		if (i > -1) {
			Story story = stories [i];
			story.characterRect = rect;
			stories [i] = story;
		}
	}

	public void removeStory(string name) {
		stories.RemoveAll (story => story.name.Equals (name));
	}
	#endregion

	#region INFORMATION
	/// <summary>
	/// delay is the notice's total lifetime in seconds. The start time comes from Time.time inside
	/// the Information constructor.
	/// </summary>
	public void createInformation(string name, string text, float delay) {
		if (informations.FindIndex (i => i.name.Equals (name)) > -1) {
			return;
		}

		informations.Add (new Information (name, text, delay, new Rect (227, 292, 385, 177), informationStyle));
	}

	public void removeInformation(string name) {
		informations.RemoveAll (info => info.name.Equals (name));
	}
	#endregion

	/// <summary>
	/// Returns true when the left mouse button was released, or any touch ended, inside rect scaled
	/// to the screen. Input y grows upward and GUI y grows downward, so y is flipped: with h = 544,
	/// a mouse at y 100 tests GUI y 444.
	/// </summary>
	private bool clickedOn(Rect rect) {
		Rect r = formatRectAspectRatio (rect);
		Vector3 p = Vector3.zero;

		if (Input.GetMouseButtonUp (0)) {
			p.x = Input.mousePosition.x;
			p.y = h - Input.mousePosition.y;

			if (r.Contains (p)) {
				return true;
			}
		}

		for (int k = 0; k < Input.touches.Length; k++) {
			if (Input.touches [k].phase == TouchPhase.Ended) {
				p.x = Input.touches [k].position.x;
				p.y = h - Input.touches [k].position.y;

				if (r.Contains (p)) {
					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Tests the current mouse position, then every touch in any phase, against all buttons,
	/// enabled or not, and against the text rects of all warnings. Questions, labels, images and
	/// stories are not tested.
	/// </summary>
	public bool isCursorOverButtons() {
		Vector3 pos = Vector3.zero;
		pos.x = Input.mousePosition.x;
		pos.y = h - Input.mousePosition.y;

		foreach (Button b in buttons) {
			Rect r = formatRectAspectRatio (b.rect);

			if (r.Contains (pos)) {
				return true;
			}
		}

		foreach (Warning w in warnings) {
			Rect r = formatRectAspectRatio (w.rect);

			if (r.Contains (pos)) {
				return true;
			}
		}

		for (int i= 0; i < Input.touches.Length; i++) {
			pos.x = Input.touches[i].position.x;
			pos.y = h - Input.touches[i].position.y;

			foreach(Button b in buttons) {
				Rect r = formatRectAspectRatio (b.rect);

				if (r.Contains (pos)) {
					return true;
				}
			}

			foreach(Warning w in warnings) {
				Rect r = formatRectAspectRatio (w.rect);

				if (r.Contains (pos)) {
					return true;
				}
			}
		}

		return false;
	}

	public delegate void buttonFunction();

	/// <summary>
	/// The constructor used decides whether a button is TEXT, IMAGE or INVISIBLE. All three start
	/// enabled.
	/// </summary>
	public struct Button
	{	
		public enum ButtonTypes {
			TEXT, IMAGE, INVISIBLE
		}

		public string name;
		public int fontSize;

		public Rect rect;
		public string text;
		public buttonFunction func;

		public ButtonTypes type;

		public Texture2D texture;
		public GUIStyle style;

		public bool enabled;

		public Button(string _name, int _fontSize, Rect _rect, string _text, buttonFunction _function, GUIStyle _style)
		{
			name = _name;
			texture = null;
			fontSize = _fontSize;
			rect = _rect;
			text = _text;
			func = _function;

			type = ButtonTypes.TEXT;

			style = _style;
			enabled = true;
		}


		/// <summary>
		/// Image buttons keep fontSize 0, and OnGUI writes that scaled value into the style's font
		/// size.
		/// </summary>
		public Button(string _name, Rect _rect, Texture2D _texture, buttonFunction _function, GUIStyle _style)
		{
			name = _name;
			rect = _rect;
			func = _function;
			texture = _texture;
			text = null;
			fontSize = 0;
			type = ButtonTypes.IMAGE;
			style = _style;
			enabled = true;
		}

		/// <summary>
		/// Leaves style null. OnGUI checks for null before resizing and never draws this type.
		/// </summary>
		public Button(string _name, Rect _rect, buttonFunction _function) {
			texture = null;
			text = null;
			style = null;
			fontSize = 0;
			name = _name;
			rect = _rect;
			func = _function;
			type = ButtonTypes.INVISIBLE;
			enabled = true;
		}
	};

	public struct Label
	{
		public string name;
		public string text;
		public Texture2D texture;
		public Rect rect;
		public GUIStyle style;
		public int fontSize;
		public bool visible;

		public Label(string _name, string _text, Rect _rect, GUIStyle _style, int _fontSize, bool _visible)
		{
			name = _name;
			text = _text;
			rect = _rect;
			style = _style;
			fontSize = _fontSize;
			texture = null;
			visible = _visible;
		}

		/// <summary>
		/// Texture labels start visible, with empty text and fontSize 0.
		/// </summary>
		public Label(string _name, Texture2D _texture, Rect _rect, GUIStyle _labelStyle)
		{
			name = _name;
			text = string.Empty;
			rect = _rect;
			style = _labelStyle;
			fontSize = 0;
			texture = _texture;
			visible = true;
		}
	};

	public struct Warning
	{
		public string name;
		public string text;
		public Rect rect;
		public Rect buttonRect;
		public buttonFunction function;

		public Warning(string _name, string _text, Rect _rect, Rect _buttonRect, buttonFunction _function) {
			name = _name;
			text = _text;
			rect = _rect;
			buttonRect = _buttonRect;
			function = _function;
		}
	};

	public struct Image
	{		
		public string name;
		public Rect rect;
		public Texture2D texture;
		public bool visible;

		public Image(string _name, Texture2D _texture, Rect _rect) {
			name = _name;
			texture = _texture;
			rect = _rect;
			visible = true;
		}
	}

	public struct Question
	{
		public string name;
		public string text;
		public Rect rect;
		public Rect buttonYesRect;
		public Rect buttonNoRect;
		public buttonFunction yesFunction;
		public buttonFunction noFunction;		

		public Question(string _name, string _text, Rect _rect, Rect _buttonYesRect, Rect _buttonNoRect, buttonFunction _YesFunction, buttonFunction _NoFunction) {
			name = _name;
			text = _text;
			rect = _rect;
			buttonYesRect = _buttonYesRect;
			yesFunction = _YesFunction;
			buttonNoRect = _buttonNoRect;
			noFunction = _NoFunction;
		}
	};

	/// <summary>
	/// start is stamped when the struct is built, so the fade in OnGUI is timed from creation.
	/// </summary>
	public struct Information {
		public string name;
		public string text;
		public float delay;
		public Rect rect;
		public float start;
		public GUIStyle style;

		public Information(string _name, string _text, float _delay, Rect _rect, GUIStyle _style) {
			name = _name;
			text = _text;
			delay = _delay;
			rect = _rect;
			style = _style;
			start = Time.time;
		}
	};

	/// <summary>
	/// value is a percentage of the barRect width: 100 shows the full bar and 0 shows none.
	/// </summary>
	public struct Progress {
		public string name;
		public short value;
		public Rect bgRect;
		public Rect barRect;
		public Texture2D bgTexture;
		public Texture2D barTexture;
		public bool visible;

		public Progress(string _name, short _value, Rect _bgRect, Rect _barRect, Texture2D _bgTexture, Texture2D _barTexture, bool _visible) {
			name = _name;
			value = _value;
			bgRect = _bgRect;
			barRect = _barRect;
			bgTexture = _bgTexture;
			barTexture = _barTexture;
			visible = _visible;
		}
	};

	/// <summary>
	/// pieces holds the remaining pages. The first entry is shown, and Update removes it on each
	/// tap.
	/// </summary>
	public struct Story {
		public string name;
		public List<string> pieces;
		public bool visible;
		public Rect dialogRect;
		public Rect labelRect;
		public GUIStyle textStyle;
		public Texture2D background;
		public string inputButtonName;
		public buttonFunction nextFunction; // Function called when there's still pieces. You can update the label with it.
		public buttonFunction endFunction; // Function called when it's the last piece.
		public Rect characterRect;
		public Texture2D characterImage;

		/// <summary>
		/// The constructor takes labelRect before dialogRect, the reverse of the field order.
		/// </summary>
		public Story(string _name, List<string> _pieces, bool _visible, Rect _labelRect, GUIStyle _textStyle, Rect _dialogRect, Texture2D _background, buttonFunction _nextFunction, 
			buttonFunction _endFunction, string _inputButtonName, Rect _characterRect, Texture2D _characterImage) {
			name = _name;
			pieces = _pieces;
			visible = _visible;
			dialogRect = _dialogRect;
			labelRect = _labelRect;
			textStyle = _textStyle;
			background = _background;
			nextFunction = _nextFunction;
			endFunction = _endFunction;
			inputButtonName = _inputButtonName;
			characterRect = _characterRect;
			characterImage = _characterImage;
		}
	};
}
