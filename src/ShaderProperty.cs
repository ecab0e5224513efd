/*
 * Turns a shader property name into Unity's integer id when constructed, then writes every value
 * through that id, either onto one given material or as a global value that all shaders can read.
 */
using UnityEngine;

/// <summary>
/// A shader property whose id is looked up once, when it is made, and reused for every set.
/// </summary>
public class ShaderProperty
{
	private readonly int m_nID;

	public ShaderProperty(string i_strName)
	{
		// Unity returns the same id for the same name for the whole run, so the id stays valid for
		// this object's life.
		m_nID = Shader.PropertyToID(i_strName);
	}

	public void SetFloat(Material i_rMaterial, float i_fValue)
	{
		i_rMaterial.SetFloat(m_nID, i_fValue);
	}

	public void SetColor(Material i_rMaterial, Color i_Value)
	{
		i_rMaterial.SetColor(m_nID, i_Value);
	}

	public void SetVector(Material i_rMaterial, Vector4 i_vValue)
	{
		i_rMaterial.SetVector(m_nID, i_vValue);
	}

	public void SetTexture(Material i_rMaterial, Texture i_rValue)
	{
		i_rMaterial.SetTexture(m_nID, i_rValue);
	}

	/// <summary>
	/// The global setters take no material and set the value for every shader at once.
	/// </summary>
	public void SetGlobalFloat(float i_fValue)
	{
		Shader.SetGlobalFloat(m_nID, i_fValue);
	}

	public void SetGlobalColor(Color i_Value)
	{
		Shader.SetGlobalColor(m_nID, i_Value);
	}

	public void SetGlobalVector(Vector4 i_vValue)
	{
		Shader.SetGlobalVector(m_nID, i_vValue);
	}

	public void SetGlobalMatrix(Matrix4x4 i_mtxValue)
	{
		Shader.SetGlobalMatrix(m_nID, i_mtxValue);
	}
}
