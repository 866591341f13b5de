using System;
using Xunit;
public class ProbeTests { [Fact] public void Home() { Assert.Equal("/tmp/VAutodrive.Tests", Environment.GetFolderPath(Environment.SpecialFolder.Personal)); } }
