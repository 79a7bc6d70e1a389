/*
 * Collects first name, last name and email from three child text fields found by name in Awake,
 * and reports whether the input is valid through a callback the owning dialog supplies. Each edit
 * to any of the fields reruns ValidateDataInput. It passes true only when the email passes
 * RegexUtilities.IsValidEmail and all three fields are non-empty. Edits to the email field also
 * recolor it.
 */
using System;
using UnityEngine;

public class RewardUserDataEntryContent : MonoBehaviour
{
	private InputTextfield m_emailInputText;
	private InputTextfield m_firstNameInputText;
	private InputTextfield m_lastNameInputText;
	/// <summary>
	/// Optional: while null, validation still runs but its result is reported nowhere.
	/// </summary>
	private Action<bool> m_isInputValidCallback;

	public string FirstNameText { get { return m_firstNameInputText.Text; } }
	public string LastNameText { get { return m_lastNameInputText.Text; } }
	public string EmailText { get { return m_emailInputText.Text; } }

	protected virtual void Awake()
	{
		m_emailInputText = GameObjectUtils.GetChildGameObjectByName(gameObject, "NP-emailInputText").GetComponent<InputTextfield>();
		m_firstNameInputText = GameObjectUtils.GetChildGameObjectByName(gameObject, "NP-firstNameInputText").GetComponent<InputTextfield>();
		m_lastNameInputText = GameObjectUtils.GetChildGameObjectByName(gameObject, "NP-lastNameInputText").GetComponent<InputTextfield>();
	}

	/// <summary>
	/// Handlers are attached in Start, after Awake has looked up all three fields.
	/// </summary>
	protected virtual void Start()
	{
		m_firstNameInputText.TextfieldTextModifiedEvent += OnNameTextfieldModified;
		m_lastNameInputText.TextfieldTextModifiedEvent += OnNameTextfieldModified;
		m_emailInputText.TextfieldTextModifiedEvent += OnEmailTextfieldModified;
	}

	// this function gets called by the dialog to add permission for confirm button
	public void SetInputValidCallback(Action<bool> inputValidCheckCallback)
	{
		m_isInputValidCallback = inputValidCheckCallback;
	}

	private void OnEmailTextfieldModified(InputTextfield textfield)
	{
		// Black for a valid address, red (RGB 234, 27, 0) otherwise.
		if( RegexUtilities.IsValidEmail(m_emailInputText.Text) )
		{
			m_emailInputText.SetTextColor(Color.black);
		}
		else
		{
			m_emailInputText.SetTextColor(ColorUtils.ColorFromIntRgb(234, 27, 0));
		}

		ValidateDataInput();
	}

	private void OnNameTextfieldModified(InputTextfield textfield)
	{
				ValidateDataInput();
	}

	public void ValidateDataInput()
	{
		// An invalid email reports false at once, without checking the name fields.
		if( !RegexUtilities.IsValidEmail(m_emailInputText.Text) )
		{
			if ( m_isInputValidCallback != null )
			{
				m_isInputValidCallback(false);
			}
			return;
		}

		if ( AreAllTextfieldsFilled() )
		{
			// this allows the dialog to take action, like display the confirm button
			if ( m_isInputValidCallback != null )
			{
				m_isInputValidCallback(true);
			}
		}
		else
		{
			if( m_isInputValidCallback != null )
			{
				m_isInputValidCallback(false);
			}
		}
	}

	private bool AreAllTextfieldsFilled()
	{
		// Only length is checked, so a field holding just spaces counts as filled.
		return (m_firstNameInputText.Text.Length > 0 && m_lastNameInputText.Text.Length > 0 && m_emailInputText.Text.Length > 0);
	}
}
