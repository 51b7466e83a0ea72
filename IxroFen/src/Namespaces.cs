// Namespaces that files name in using lines but take no type from.
namespace U4_AccountAnalyser.DOMAIN { }
namespace U4_AccountAnalyser.BUSINESSLOGIC { }
namespace U4_AccountAnalyser.WINFORM { }
namespace SA_Addin_for_Excel { }
namespace SA_Invoke { }
