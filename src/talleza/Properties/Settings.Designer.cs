using System.CodeDom.Compiler;
using System.Configuration;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace talleza.Properties
{
	[CompilerGenerated]
	[GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "16.0.0.0")]
	internal sealed class Settings : ApplicationSettingsBase
	{
		private static Settings defaultInstance = (Settings)Synchronized(new Settings());

		public static Settings Default
		{
			get
			{
				return defaultInstance;
			}
		}

		public override void Save()
		{
			// Mono writes a value still at its default as empty: mark each one as set
			foreach (SettingsPropertyValue value in PropertyValues)
				value.PropertyValue = value.PropertyValue;
			base.Save();
		}

		[UserScopedSetting]
		[DebuggerNonUserCode]
		[DefaultSettingValue("")]
		public string Port
		{
			get
			{
				return (string)this["Port"];
			}
			set
			{
				this["Port"] = value;
			}
		}

		[UserScopedSetting]
		[DebuggerNonUserCode]
		[DefaultSettingValue("9600")]
		public int Baud
		{
			get
			{
				return (int)this["Baud"];
			}
			set
			{
				this["Baud"] = value;
			}
		}

		[UserScopedSetting]
		[DebuggerNonUserCode]
		[DefaultSettingValue("0")]
		public int Parity
		{
			get
			{
				return (int)this["Parity"];
			}
			set
			{
				this["Parity"] = value;
			}
		}

		[UserScopedSetting]
		[DebuggerNonUserCode]
		[DefaultSettingValue("1")]
		public byte Addr
		{
			get
			{
				return (byte)this["Addr"];
			}
			set
			{
				this["Addr"] = value;
			}
		}

		[UserScopedSetting]
		[DebuggerNonUserCode]
		[DefaultSettingValue("0")]
		public int SampleHour
		{
			get
			{
				return (int)this["SampleHour"];
			}
			set
			{
				this["SampleHour"] = value;
			}
		}

		[UserScopedSetting]
		[DebuggerNonUserCode]
		[DefaultSettingValue("1")]
		public int SampleMinute
		{
			get
			{
				return (int)this["SampleMinute"];
			}
			set
			{
				this["SampleMinute"] = value;
			}
		}

		[UserScopedSetting]
		[DebuggerNonUserCode]
		[DefaultSettingValue("0")]
		public int SampleSecond
		{
			get
			{
				return (int)this["SampleSecond"];
			}
			set
			{
				this["SampleSecond"] = value;
			}
		}

		[UserScopedSetting]
		[DebuggerNonUserCode]
		[DefaultSettingValue("1")]
		public int SampleSpanSecond
		{
			get
			{
				return (int)this["SampleSpanSecond"];
			}
			set
			{
				this["SampleSpanSecond"] = value;
			}
		}

		[UserScopedSetting]
		[DebuggerNonUserCode]
		[DefaultSettingValue("False")]
		public bool SampleSpan
		{
			get
			{
				return (bool)this["SampleSpan"];
			}
			set
			{
				this["SampleSpan"] = value;
			}
		}

		[UserScopedSetting]
		[DebuggerNonUserCode]
		[DefaultSettingValue("True")]
		public bool IsGbk
		{
			get
			{
				return (bool)this["IsGbk"];
			}
			set
			{
				this["IsGbk"] = value;
			}
		}

		[UserScopedSetting]
		[DebuggerNonUserCode]
		[DefaultSettingValue("")]
		public string Uuid
		{
			get
			{
				return (string)this["Uuid"];
			}
			set
			{
				this["Uuid"] = value;
			}
		}

		[UserScopedSetting]
		[DebuggerNonUserCode]
		[DefaultSettingValue("localhost")]
		public string UpdateHost
		{
			get
			{
				return (string)this["UpdateHost"];
			}
			set
			{
				this["UpdateHost"] = value;
			}
		}

		[UserScopedSetting]
		[DebuggerNonUserCode]
		[DefaultSettingValue("http://127.0.0.1:8090")]
		public string UploadUrl
		{
			get
			{
				return (string)this["UploadUrl"];
			}
			set
			{
				this["UploadUrl"] = value;
			}
		}
	}
}
