// Namespaces that the scripts import and that hold nothing in this part of the app.
namespace Project.Json { }
namespace Project.Common.NetWork.Data { }
